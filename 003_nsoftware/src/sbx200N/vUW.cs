/*
 * Runs a SAML service provider server and connects it to an owner object that receives its events
 * as notifications and errors. Settings reach the server through paired getter and setter methods
 * and through named settings read by td and written by s. QT checks the base path and inactive
 * state, loads certificates into storages, applies them, registers IdP endpoints, fills protected
 * resources from disk when none are listed, and then activates the server. Qs stops the server and
 * clears both storages. During resource and message notifications the owner's handler and the
 * server's session threads share samlAction, resourceProtected, resourceSpecial and samlBuffer.
 * Each such exchange holds notifyLock for its whole write, fire and read-back.
 */
namespace sbx200N {

/// <summary>
/// Instances come from the nested Xb factory. The constructor subscribes a handler in this class to
/// every server event it uses, so all later behaviour flows from those handlers plus QT and Qs.
/// </summary>
public class vUW : fl {
    /// <summary>
    /// Assigned in the constructor only when the parent is a vUk and otherwise left null. Most
    /// handlers test it before firing, so with a null owner they leave the server's values as they
    /// were.
    /// </summary>
    protected vUk owner;

    /// <summary>
    /// Serves files relative to BasePath, which j and b expose. QT reports an error when BasePath
    /// is empty. Resource open, read and close use this adapter whenever notifications do not
    /// supply the data.
    /// </summary>
    protected SBDiskFSAdapter.TElDiskFileSystemAdapter diskAdapter;

    protected SBSAMLServiceProvider.TElSimpleSAMLSPServer server;

    /// <summary>
    /// A memory session manager attached to the server in the constructor. QT resets its cached
    /// metadata between Lock and Unlock.
    /// </summary>
    protected SBXMLSAMLCommon.TElCustomSessionManager sessionManager;

    /// <summary>
    /// A memory one-time-use cache given to the server as AssertionsOneTimeUseCache in the
    /// constructor.
    /// </summary>
    protected SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache oneTimeUseCache;

    /// <summary>
    /// Owned list that is created once and never replaced by a setter. The q setter passes incoming
    /// lists into it, and oh releases it.
    /// </summary>
    protected lX ownTrustedCerts;

    /// <summary>
    /// Either the same object as ownTrustedCerts or null after q(null). N returns it, so callers
    /// never get back the list they passed in.
    /// </summary>
    protected lX trustedCerts;

    /// <summary>
    /// Filled from ownTrustedCerts by lm.m in QT and set as the server's CertStorage. Qs clears it.
    /// </summary>
    protected SBCustomCertStorage.TElMemoryCertStorage trustedCertStorage;

    /// <summary>
    /// Owned counterpart for signing certificates, handled by N(lX) the same way q handles trusted
    /// certificates.
    /// </summary>
    protected lX ownSigningCerts;

    /// <summary>
    /// Points at ownSigningCerts, or is null after N(null).
    /// </summary>
    protected lX signingCerts;

    /// <summary>
    /// Filled from ownSigningCerts in QT and set as the server's SigningCertStorage. Qs clears it.
    /// </summary>
    protected SBCustomCertStorage.TElMemoryCertStorage signingCertStorage;

    /// <summary>
    /// Owned holder whose at_ value ApplyCertificates sends to the server. The g setter passes new
    /// values into it instead of replacing it.
    /// </summary>
    protected mA ownSigningCert;

    /// <summary>
    /// The value ss returns. It is ownSigningCert, or null after g(null).
    /// </summary>
    protected mA signingCert;

    /// <summary>
    /// Owned holder for the encryption certificate, managed by c the same way g manages the signing
    /// certificate.
    /// </summary>
    protected mA ownEncryptionCert;

    protected mA encryptionCert;

    /// <summary>
    /// Owned holder for the metadata signing certificate, managed by H.
    /// </summary>
    protected mA ownMetaSigningCert;

    protected mA metaSigningCert;

    /// <summary>
    /// Set to 1 for a remote SSL error and 0 for a local one in HandleSSLError. The value persists
    /// until the next error or a uo call.
    /// </summary>
    protected int errorOrigin;

    /// <summary>
    /// Starts at 1 in the constructor. HandleSSLError sets it to 2 for fatal errors and 1
    /// otherwise.
    /// </summary>
    protected int errorSeverity;

    /// <summary>
    /// Only stored and exposed as the TempPath named setting; nothing else here reads it.
    /// </summary>
    protected string tempPath;

    protected WE socketSettings;

    protected WP tlsSettings;

    protected Zc additionalSettings;

    /// <summary>
    /// Copied to server.SocketSettings.DualStack only when QT runs, so a change after start has no
    /// effect until the next start.
    /// </summary>
    protected bool dualStack;

    /// <summary>
    /// When empty or null, HandleMetadataPrepared adds no Organization element at all, and display
    /// name and URL are dropped with it.
    /// </summary>
    protected string orgName;

    protected string orgDisplayName;

    protected string orgURL;

    protected string orgLang;

    /// <summary>
    /// A list of key=value items parsed in HandleMetadataPrepared into a ContactPerson element.
    /// Keys it does not recognise become extension elements.
    /// </summary>
    protected string contactPerson;

    /// <summary>
    /// A list of key=value items parsed in HandleMetadataPrepared into an AttributeConsumingService
    /// element with name, description, language and requested attributes.
    /// </summary>
    protected string attributeConsumingService;

    /// <summary>
    /// Empty by default. Empty values leave the signature handler's own canonicalization choice
    /// untouched.
    /// </summary>
    protected string sigCanonMethod;

    /// <summary>
    /// Defaults to true and is copied to the signature handler on every metadata build. The named
    /// setter falls back to true, not the current value, when parsing fails.
    /// </summary>
    protected bool sigAfterIssuer;

    protected bool sigBeforeDescriptor;

    protected string sigMethod;

    protected string sigDigestMethod;

    /// <summary>
    /// Strings of the form binding|location, or a bare location, that AddIDPServices turns into IdP
    /// endpoints through ParseEndpoint.
    /// </summary>
    protected string idpSSO;

    protected string idpSLS;

    protected string idpARS;

    protected string idpAQS;

    /// <summary>
    /// Exchange slot for the owner's decision. Handlers seed it ("auto") before firing a
    /// notification and read it back afterwards. It is also the SAMLAction named setting, which the
    /// handler can change while the lock is held.
    /// </summary>
    protected string samlAction;

    /// <summary>
    /// Exchange slot for HandleResourceRequested: it carries the server's flag to the handler and
    /// the handler's answer back. It is also the SAMLResourceProtected named setting.
    /// </summary>
    protected bool resourceProtected;

    protected bool resourceSpecial;

    /// <summary>
    /// Exchange slot that holds data supplied during SAMLResourceRead. Through the SAMLBuffer and
    /// SAMLString settings it is readable as bytes or as UTF-8 text.
    /// </summary>
    protected byte[] samlBuffer;

    /// <summary>
    /// Guards the exchange fields. Each notification that writes and reads them calls WaitToWrite
    /// first and Done in a finally block, so another session thread cannot overwrite a field
    /// between the fire and the read-back.
    /// </summary>
    protected SBSharedResource.TElSharedResource notifyLock;

    /// <summary>
    /// False by default. It gates only the resource, request-received, response-received,
    /// response-prepared and binding XML notifications. Accept, connect, disconnect, SSL error,
    /// session, stage change, responder error and logout events are raised regardless.
    /// </summary>
    protected bool notifyOnOperations;

    /// <summary>
    /// accept reaches FireAccept inside acceptBox from Di.xx. The value Di.xp reads back from the
    /// box becomes the server's answer, so the owner's handler decides. Without an owner the
    /// server's value stands.
    /// </summary>
    protected void HandleAccept(object sender, SBSocket.TElSocket socket, ref bool accept) {
        vUW self = this;

        if (self.owner != null) {
            bool[] acceptBox = Di.xx(accept);
            self.owner.FireAccept(socket.RemoteIPAddress, socket.Port, acceptBox);
            accept = Di.xp(acceptBox);
        }
    }

    /// <summary>
    /// Forwards the server-assigned connection id and the remote IP and port of the accepted
    /// socket.
    /// </summary>
    protected void HandleConnect(object sender, long connectionId, SBSocket.TElSocket socket) {
        vUW self = this;

        if (self.owner != null) self.owner.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
    }

    /// <summary>
    /// The id reported to the owner matches the one that HandleSessionEvent passes for the same
    /// thread.
    /// </summary>
    protected void HandleDisconnect(object sender) {
        vUW self = this;

        if (self.owner != null) {
            long connectionId;

            // Only a session thread carries a ThreadId. Any other sender is reported with -1, so
            // the owner cannot match it to a connection.
            if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
                connectionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ThreadId;
            else
                connectionId = -1;

            self.owner.FireDisconnect(connectionId);
        }
    }

    /// <summary>
    /// Lets the owner reclassify a requested URL. With notifications off, or no owner, the server's
    /// flags go through unchanged.
    /// </summary>
    protected void HandleResourceRequested(object sender, string url, ref bool isProtected, ref bool isSpecial) {
        vUW self = this;

        if (self.notifyOnOperations && self.owner != null) {
            self.notifyLock.WaitToWrite();

            try {
                // The server's current flags are stored first, so a handler that does not touch
                // the SAMLResourceProtected or SAMLResourceSpecial settings returns them as they
                // were.
                self.resourceProtected = isProtected;
                self.resourceSpecial = isSpecial;
                self.owner.FireNotification("SAMLResourceRequested", url);
                // Read back before Done, so the values come from this request's handler and not
                // from a later notification.
                isProtected = self.resourceProtected;
                isSpecial = self.resourceSpecial;
            } finally {
                self.notifyLock.Done();
            }
        }
    }

    /// <summary>
    /// Chooses between three outcomes: no handle for "reject", a vUs handle for "override", or a
    /// file opened through the disk adapter for anything else, including "auto" and unrecognised
    /// values.
    /// </summary>
    protected void HandleResourceOpen(object sender, string url, ref object handle) {
        object fileHandle = null;
        // Default used when notifications are off or the handler leaves SAMLAction alone; it falls
        // through to the disk branch.
        string action = "auto";
        vUW self = this;

        if (self.notifyOnOperations && self.owner != null) {
            self.notifyLock.WaitToWrite();

            try {
                self.samlAction = action;
                self.owner.FireNotification("SAMLResourceOpen", url);
                action = self.samlAction;
            } finally {
                self.notifyLock.Done();
            }
        }

        // The decision reads the local copy taken under the lock, so when notifications are off
        // this tests "auto".
        if (SBStrUtils.__Global.StringEqualsIgnoreCase(action, "reject"))
            handle = null;
        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(action, "override")) {
            // H keeps the URL for the later SAMLResourceRead and SAMLResourceClose notifications.
            // U starts false, meaning the handler has not yet signalled the end of data.
            vUs resource = new vUs();
            resource.H = url;
            resource.U = false;
            handle = resource;
        } else {
            // A nonzero result from FileOpen yields a null handle, and fileHandle is ignored in
            // that case.
            int result = self.diskAdapter.FileOpen(url, 1u, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref fileHandle);

            if (result != 0)
                handle = null;
            else
                handle = fileHandle;
        }
    }

    /// <summary>
    /// Fills the server's buffer for one read and sets count to the bytes delivered, with 0 meaning
    /// end. A vUs handle is fed by the owner through samlBuffer, and any other handle reads from
    /// disk. Example: with count 4096 and a handler that supplies 10000 bytes, the calls return
    /// 4096, 4096 and 1808. A fourth call finds no leftover, asks the handler again, and returns 0
    /// once it supplies nothing.
    /// </summary>
    protected void HandleResourceRead(object sender, object handle, ref byte[] buffer, ref int count) {
        int error = 0;
        vUW self = this;

        // A vUs handle only goes down this branch while notifications are on. Otherwise it falls
        // through to the disk adapter's FileRead.
        if (self.notifyOnOperations && handle is vUs) {
            vUs resource = handle as vUs;
            // resource.X holds bytes left over from an earlier handler reply that did not fit in
            // the server's buffer.
            byte[] pending = resource.X;
            int pendingLength;

            if (pending != null)
                pendingLength = ((System.Array)pending).Length;
            else {
                pendingLength = 0;
            }

            int chunk;

            // Leftover bytes are served first, with no notification and no lock, because they
            // belong only to this handle.
            if (pendingLength > 0) {
                byte[] remaining = resource.X;
                int remainingLength;

                if (remaining != null)
                    remainingLength = ((System.Array)remaining).Length;
                else {
                    remainingLength = 0;
                }

                // chunk is the smaller of the leftover length and the caller's capacity. With 5904
                // left and count 4096, chunk is 4096.
                chunk = (int)SBUtils.__Global.Min((long)remainingLength, (long)count);
                count = chunk;
                Di.N(resource.X, 0, buffer, 0, chunk);
                vUs target = resource;
                byte[] source = resource.X;
                int offset = chunk;
                byte[] whole = resource.X;
                int wholeLength;

                if (whole != null)
                    wholeLength = ((System.Array)whole).Length;
                else {
                    wholeLength = 0;
                }

                // X is rebuilt from offset chunk with length whole minus chunk. In the example,
                // 5904 - 4096 leaves 1808 for the next call.
                target.X = Di.w(source, offset, wholeLength - chunk);
            } else {
                // U was set when the handler earlier returned nothing. From then on every read
                // reports 0 without firing again.
                if (resource.U) {
                    count = 0;
                    return;
                }

                self.notifyLock.WaitToWrite();

                try {
                    // samlBuffer is reset through Di.w() before firing. Whatever it holds
                    // afterwards is taken as this handler's data, so a handler that sets nothing
                    // ends the resource.
                    self.samlBuffer = Di.w();
                    self.owner.FireNotification("SAMLResourceRead", (handle as vUs).H);
                    byte[] supplied = self.samlBuffer;
                    int suppliedLength;

                    if (supplied != null)
                        suppliedLength = ((System.Array)supplied).Length;
                    else {
                        suppliedLength = 0;
                    }

                    // Zero length, including null, marks the end. U is set so later reads stop at
                    // the check above.
                    if (suppliedLength == 0) {
                        resource.U = true;
                        count = 0;
                        return;
                    }

                    byte[] available = self.samlBuffer;
                    int availableLength;

                    if (available != null)
                        availableLength = ((System.Array)available).Length;
                    else {
                        availableLength = 0;
                    }

                    // Same split as for leftovers. With 10000 supplied and count 4096, chunk is
                    // 4096 and 5904 bytes go to X.
                    chunk = (int)SBUtils.__Global.Min((long)availableLength, (long)count);
                    count = chunk;
                    Di.N(self.samlBuffer, 0, buffer, 0, chunk);
                    vUs target = resource;
                    byte[] source = self.samlBuffer;
                    int offset = chunk;
                    byte[] whole = self.samlBuffer;
                    int wholeLength;

                    if (whole != null)
                        wholeLength = ((System.Array)whole).Length;
                    else {
                        wholeLength = 0;
                    }

                    // The remainder is stored on the handle rather than in samlBuffer, so the next
                    // notification's reset of samlBuffer cannot lose it.
                    target.X = Di.w(source, offset, wholeLength - chunk);
                } finally {
                    self.notifyLock.Done();
                }
            }

            // Returning here keeps a vUs handle away from the disk adapter.
            return;
        }

        object fileHandle = handle;
        // On a nonzero error the byte count is forced to 0, which the server sees as end of data.
        count = self.diskAdapter.FileRead(fileHandle, buffer, 0, count, ref error);

        if (error != 0)
            count = 0;
    }

    /// <summary>
    /// Notifies the owner for a vUs handle and then passes it to Di.L. Any other handle is closed
    /// by the disk adapter.
    /// </summary>
    protected void HandleResourceClose(object sender, object handle) {
        vUW self = this;

        if (self.notifyOnOperations && handle is vUs) {
            vUs resource = handle as vUs;

            if (self.owner != null) {
                self.notifyLock.WaitToWrite();

                try {
                    // H is the URL stored when the handle was created in HandleResourceOpen.
                    self.owner.FireNotification("SAMLResourceClose", resource.H);
                } finally {
                    self.notifyLock.Done();
                }
            }

            // Di.L takes the handle by reference through an object variable, and the result is
            // cast back to vUs.
            object disposable = resource;
            Di.L(ref disposable);
            resource = (vUs)disposable;
            resource = null;
            return;
        }

        self.diskAdapter.FileClose(handle);
    }

    /// <summary>
    /// Severity and origin are stored before FireError, so an owner's error handler can read them
    /// through sC and sN. The message passed is empty; only the code identifies the error.
    /// </summary>
    protected void HandleSSLError(object sender, int errorCode, bool fatal, bool remote) {
        vUW self = this;

        if (fatal)
            self.errorSeverity = 2;
        else
            self.errorSeverity = 1;

        if (remote)
            self.errorOrigin = 1;
        else
            self.errorOrigin = 0;

        if (self.owner != null) self.owner.FireError(errorCode, "");
    }

    /// <summary>
    /// Shared by session create and destroy. Stage 0 is reported as established and stage 10 as
    /// closed, and other stages raise nothing. It relies on the sender being a session thread;
    /// nothing is raised when owner is null.
    /// </summary>
    protected void HandleSessionEvent(object sender, SBXMLSAMLCommon.TElSAMLSession session) {
        if (owner == null)
            return;
        // Both session events hand over the base session type, which is cast to the SP session to
        // read Stage and Session.
        SBSAMLServiceProvider.TElSAMLSPSession spSession = (object)session as SBSAMLServiceProvider.TElSAMLSPSession;
        SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread = sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread;

        // The established call also passes the session's Session value. The closed call passes
        // only the thread id.
        if ((int)spSession.Stage == 0) owner.FireSessionEstablished(thread.ThreadId, spSession.Session); else if ((int)spSession.Stage == 10) owner.FireSessionClosed(thread.ThreadId);
    }

    /// <summary>
    /// Fills the generated SP metadata from the organization, contact, attribute-consuming-service
    /// and signature settings before it is written. Nothing is added unless the root element is an
    /// EntityDescriptor.
    /// </summary>
    protected void HandleMetadataPrepared(object sender, SBXMLSAMLMetadata.TElSAMLMetadata metadata) {
        if (!((object)metadata.RootElement is SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement))
            return;

        SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement entity = (object)metadata.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement;
        string orgNameValue = orgName;
        int orgNameLength;

        if ((object)orgNameValue != null)
            orgNameLength = orgNameValue.Length;
        else {
            orgNameLength = 0;
        }

        SBXMLSAMLMetadata.TElSAMLOrganizationNameElement orgNameElement;
        SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement orgDisplayNameElement;
        SBXMLSAMLMetadata.TElSAMLOrganizationURLElement orgURLElement;

        // The organization name gates the whole block. Display name and URL are added only inside
        // it, and each of the three elements takes orgLang as its Lang.
        if (orgNameLength > 0) {
            entity.Organization = new SBXMLSAMLMetadata.TElSAMLOrganizationElement();
            orgNameElement = new SBXMLSAMLMetadata.TElSAMLOrganizationNameElement();
            orgNameElement.Value = orgName;
            orgNameElement.Lang = this.orgLang;
            entity.Organization.OrganizationNames.Add((object)orgNameElement);
            string displayNameValue = orgDisplayName;
            int displayNameLength;

            if ((object)displayNameValue != null)
                displayNameLength = displayNameValue.Length;
            else {
                displayNameLength = 0;
            }

            if (displayNameLength > 0) {
                orgDisplayNameElement = new SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement();
                orgDisplayNameElement.Value = orgDisplayName;
                orgDisplayNameElement.Lang = this.orgLang;
                entity.Organization.OrganizationDisplayNames.Add((object)orgDisplayNameElement);
            }

            string orgURLValue = orgURL;
            int orgURLLength;

            if ((object)orgURLValue != null)
                orgURLLength = orgURLValue.Length;
            else {
                orgURLLength = 0;
            }

            if (orgURLLength > 0) {
                orgURLElement = new SBXMLSAMLMetadata.TElSAMLOrganizationURLElement();
                orgURLElement.Value = orgURL;
                orgURLElement.Lang = this.orgLang;
                entity.Organization.OrganizationURLs.Add((object)orgURLElement);
            }
        }

        string acsValue = attributeConsumingService;
        int acsLength;

        if ((object)acsValue != null)
            acsLength = acsValue.Length;
        else {
            acsLength = 0;
        }

        SBXMLSAMLMetadata.TElSAMLAttributeConsumingServiceElement acsElement;
        SBXMLSAMLMetadata.TElSAMLLocalizedNameType serviceName, serviceDescription;
        string[] parts;
        int lastIndex, index, separatorPos;
        string key, lowerKey, value;

        // The service element is built only when the setting is non-empty and the entity already
        // has at least one descriptor, since the result is attached to Descriptors[0].
        if (acsLength > 0 && entity.Descriptors.Count > 0) {
            acsElement = new SBXMLSAMLMetadata.TElSAMLAttributeConsumingServiceElement();
            serviceName = new SBXMLSAMLMetadata.TElSAMLLocalizedNameType();
            serviceName.ElementName = "ServiceName";
            serviceDescription = new SBXMLSAMLMetadata.TElSAMLLocalizedNameType();
            serviceDescription.ElementName = "ServiceDescription";
            // Di.V receives the string and ';'. Each item it returns is read as a key before the
            // '=' position that Di.I finds and a value after it, and the key is matched against
            // lowercase literals after passing through Di.xq.
            parts = Di.V(attributeConsumingService, ';', true);
            string[] partsRef = parts;
            int partsCount;

            if (parts != null)
                partsCount = ((System.Array)partsRef).Length;
            else {
                partsCount = 0;
            }

            // This setup steps index from 0 to count - 1. With zero items the if skips the loop
            // entirely.
            lastIndex = partsCount - 1;
            index = 0;

            if (index <= lastIndex) {
                lastIndex++;

                do {
                    string part = parts[index];
                    int partLength;

                    if ((object)part != null)
                        partLength = part.Length;
                    else {
                        partLength = 0;
                    }

                    // index must rise before continue, because continue in a do-while jumps
                    // straight to the while test. Without the increment an empty item would repeat
                    // forever.
                    if (partLength == 0) {
                        index++;
                        continue;
                    }

                    separatorPos = Di.I(parts[index], "=");
                    key = Di.w(Di.e(parts[index], Di.g(), separatorPos - Di.M() - 1));
                    lowerKey = Di.xq(key);
                    // Keys other than name, desc, lang and attr fall through every branch and are
                    // ignored.
                    value = Di.L(parts[index], separatorPos + 1);

                    if (SBStrUtils.__Global.StringEquals(lowerKey, "name"))
                        serviceName.Value = value;
                    else if (SBStrUtils.__Global.StringEquals(lowerKey, "desc"))
                        serviceDescription.Value = value;
                    else if (SBStrUtils.__Global.StringEquals(lowerKey, "lang")) {
                        // lang applies to both the service name and the description, so a single
                        // item localises both.
                        serviceName.Lang = value;
                        serviceDescription.Lang = value;
                    } else if (SBStrUtils.__Global.StringEquals(lowerKey, "attr")) {
                        // An attr value has up to three parts separated by '|': name, name format
                        // and friendly name. Example: attr=mail|fmt|Mail gives Name mail,
                        // NameFormat fmt and FriendlyName Mail. With one part only the Name is
                        // set.
                        SBXMLSAMLMetadata.TElSAMLRequestedAttributeElement requestedAttr = new SBXMLSAMLMetadata.TElSAMLRequestedAttributeElement();
                        requestedAttr.UseIsRequired = false;
                        // Name is first set to the whole value and then replaced by the first '|'
                        // part when Di.V returns any.
                        requestedAttr.Name = value;
                        string[] attrParts = Di.V(value, '|', false);
                        string[] attrPartsForName = attrParts;
                        int nameCount;

                        if (attrParts != null)
                            nameCount = ((System.Array)attrPartsForName).Length;
                        else {
                            nameCount = 0;
                        }

                        if (nameCount > 0) requestedAttr.Name = attrParts[0];
                        string[] attrPartsForFormat = attrParts;
                        int formatCount;

                        if (attrParts != null)
                            formatCount = ((System.Array)attrPartsForFormat).Length;
                        else {
                            formatCount = 0;
                        }

                        if (formatCount > 1) requestedAttr.NameFormat = attrParts[1];
                        string[] attrPartsForFriendly = attrParts;
                        int friendlyCount;

                        if (attrParts != null)
                            friendlyCount = ((System.Array)attrPartsForFriendly).Length;
                        else {
                            friendlyCount = 0;
                        }

                        if (friendlyCount > 2) requestedAttr.FriendlyName = attrParts[2];
                        acsElement.RequestedAttributes.Add((object)requestedAttr);
                    }

                    index++;
                } while (index != lastIndex);
            }

            string serviceNameValue = serviceName.Value;
            int serviceNameLength;

            if ((object)serviceNameValue != null)
                serviceNameLength = serviceNameValue.Length;
            else {
                serviceNameLength = 0;
            }

            // Name and description are added only when some item gave them a value, so a string
            // with only attr items produces a service with requested attributes alone.
            if (serviceNameLength > 0) acsElement.ServiceNames.Add((object)serviceName);
            string serviceDescValue = serviceDescription.Value;
            int serviceDescLength;

            if ((object)serviceDescValue != null)
                serviceDescLength = serviceDescValue.Length;
            else {
                serviceDescLength = 0;
            }

            if (serviceDescLength > 0) acsElement.ServiceDescriptions.Add((object)serviceDescription);
            // Index 0 is fixed. The element is added only if the first descriptor is an SP SSO
            // descriptor; otherwise the built element is discarded.
            acsElement.Index = 0;
            if (entity.Descriptors[0] is SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement) (entity.Descriptors[0] as SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement).AttributeConsumingServices.Add((object)acsElement);
        }

        string contactValue = contactPerson;
        int contactLength;

        if ((object)contactValue != null)
            contactLength = contactValue.Length;
        else {
            contactLength = 0;
        }

        if (contactLength > 0) {
            SBXMLSAMLMetadata.TElSAMLContactPersonElement contact = new SBXMLSAMLMetadata.TElSAMLContactPersonElement();
            // Type defaults to other. A type item with an unrecognised value leaves the current
            // type unchanged.
            contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
            parts = Di.V(contactPerson, ';', true);
            string[] contactParts = parts;
            int contactPartsCount;

            if (parts != null)
                contactPartsCount = ((System.Array)contactParts).Length;
            else {
                contactPartsCount = 0;
            }

            lastIndex = contactPartsCount - 1;
            index = 0;

            if (index <= lastIndex) {
                lastIndex++;

                do {
                    string contactPart = parts[index];
                    int contactPartLength;

                    if ((object)contactPart != null)
                        contactPartLength = contactPart.Length;
                    else {
                        contactPartLength = 0;
                    }

                    if (contactPartLength == 0) {
                        index++;
                        continue;
                    }

                    separatorPos = Di.I(parts[index], "=");
                    key = Di.w(Di.e(parts[index], Di.g(), separatorPos - Di.M() - 1));
                    lowerKey = Di.xq(key);
                    value = Di.L(parts[index], separatorPos + 1);

                    if (SBStrUtils.__Global.StringEquals(lowerKey, "type")) {
                        value = Di.w(Di.xq(value));
                        if (SBStrUtils.__Global.StringEquals(value, "technical")) contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctTechnical; else if (SBStrUtils.__Global.StringEquals(value, "support")) contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctSupport; else if (SBStrUtils.__Global.StringEquals(value, "administrative")) contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctAdministrative; else if (SBStrUtils.__Global.StringEquals(value, "billing")) contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctBilling; else if (SBStrUtils.__Global.StringEquals(value, "other")) contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
                    } else if (SBStrUtils.__Global.StringEquals(lowerKey, "company"))
                        contact.Company = value;
                    else if (SBStrUtils.__Global.StringEquals(lowerKey, "email"))
                        contact.EmailAddresses.Add(value);
                    else if (SBStrUtils.__Global.StringEquals(lowerKey, "telephone"))
                        contact.TelephoneNumbers.Add(value);
                    else if (SBStrUtils.__Global.StringEquals(lowerKey, "givenname"))
                        contact.GivenName = value;
                    else if (SBStrUtils.__Global.StringEquals(lowerKey, "surname")) {
                        contact.SurName = value;
                    } else {
                        // Any other key becomes an extension element. The key is shortened by the
                        // ten characters of an "extension." prefix when present, with Di.g() as
                        // the base offset.
                        if (SBStrUtils.__Global.StringStartsWith(lowerKey, "extension.")) key = Di.L(key, Di.g() + 10);
                        // The last '.' divides namespace from tag name. For ns.tag the namespace
                        // is ns and the tag is tag. A key with no dot gets an empty namespace and
                        // uses the whole key as the tag.
                        separatorPos = SBStrUtils.__Global.StringLastIndexOf(key, '.');
                        string tagNamespace, tagName;

                        if (!(separatorPos < 0)) {
                            tagNamespace = SBStrUtils.__Global.StringSubstring(key, 0, separatorPos);
                            tagName = SBStrUtils.__Global.StringSubstring(key, separatorPos + 1);
                        } else {
                            tagNamespace = "";
                            tagName = key;
                        }

                        SBXMLSAMLCore.TElSAMLElement extension = new SBXMLSAMLCore.TElSAMLSimpleValueElement();
                        ((object)extension as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagName = tagName;
                        ((object)extension as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagContent = value;
                        ((object)extension as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagNamespace = tagNamespace;
                        contact.Extensions.Add((object)extension);
                    }

                    index++;
                } while (index != lastIndex);
            }

            // A contact element is added whenever contactPerson is non-empty, even if no item
            // matched a known key.
            entity.ContactPersons.Add((object)contact);
        }

        // Signature options apply only when the metadata's handler is a signature handler. Empty
        // method strings keep the handler's existing choice, while both placement flags are always
        // copied.
        if ((object)metadata.Handler is SBXMLSAMLCore.TElSAMLSignatureHandler) {
            string canonValue = sigCanonMethod;
            int canonLength;

            if ((object)canonValue != null)
                canonLength = canonValue.Length;
            else {
                canonLength = 0;
            }

            // The configured URI goes through the library's URI-to-method conversion before being
            // stored on the handler.
            if (canonLength > 0) ((object)metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(sigCanonMethod);
            ((object)metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureAfterIssuer = sigAfterIssuer;
            ((object)metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureBeforeDescriptor = sigBeforeDescriptor;
            string sigMethodValue = sigMethod;
            int sigMethodLength;

            if ((object)sigMethodValue != null)
                sigMethodLength = sigMethodValue.Length;
            else {
                sigMethodLength = 0;
            }

            if (sigMethodLength > 0) ((object)metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(sigMethod);
            string digestValue = sigDigestMethod;
            int digestLength;

            if ((object)digestValue != null)
                digestLength = digestValue.Length;
            else {
                digestLength = 0;
            }

            if (digestLength > 0) ((object)metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(sigDigestMethod);
        }
    }

    /// <summary>
    /// Raised for every stage change whether or not notifications are enabled. The message looks
    /// like Session=&lt;id&gt;;Stage=&lt;name&gt;, with the stage passed through vrf.sY.
    /// </summary>
    protected void HandleChangeSessionStage(object sender, SBSAMLServiceProvider.TElSAMLSPSession session, SBSAMLServiceProvider.TSBSAMLSPStage stage) {
        SBSAMLServiceProvider.TElSAMLSPSession spSession = session;

        if (owner != null)
            owner.FireNotification("SAMLSessionStageChanged",
                "Session=" + spSession.Session +
				";Stage=" + vrf.sY(stage));
    }

    /// <summary>
    /// Only reports the error: statusCode and redirectLocation are passed by reference but left
    /// unchanged, so the server keeps its own status and redirect.
    /// </summary>
    protected void HandleResponderError(object sender, SBXMLSAMLProtocol.TElSAMLStatusElement status, ref int statusCode, ref string redirectLocation) {
        if (owner != null)
            owner.FireNotification("SAMLResponderError", "Status=" + status.TextValue +
				";StatusCode=" + Di.xL(statusCode) +
				";RedirectLocation=" + redirectLocation);
    }

    /// <summary>
    /// The session is cast to the SP session type to read its Session value for the message.
    /// </summary>
    protected void HandleLogout(object sender, SBXMLSAMLCommon.TElSAMLSession session, SBHTTPSServer.TElHTTPServerResponseParams responseParams) {
        SBSAMLServiceProvider.TElSAMLSPSession spSession = (object)session as SBSAMLServiceProvider.TElSAMLSPSession;

        if (owner != null)
            owner.FireNotification("SAMLSessionLogout",
				"Session=" + spSession.Session);
    }

    /// <summary>
    /// Subscribed in the constructor but empty, so the server sees no change to the request.
    /// </summary>
    protected void HandleRequestPrepared(object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType request) {
    }

    /// <summary>
    /// Lets the owner veto an incoming request. accept changes only when SAMLAction ends up equal
    /// to accept or reject, ignoring case. Any other value, including the "auto" seed, leaves the
    /// server's decision alone.
    /// </summary>
    protected void HandleRequestReceived(object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType request, ref bool accept) {
        vUW self = this;

        if (self.notifyOnOperations && self.owner != null) {
            string xml;

            // An absent request or XML element is sent as an empty string, so the owner always
            // receives a string.
            if (request != null && request.XMLElement != null)
                xml = request.XMLElement.OuterXML;
            else
                xml = "";

            self.notifyLock.WaitToWrite();

            try {
                // Reseeding with "auto" prevents an accept or reject left over from an earlier
                // notification from deciding this message.
                self.samlAction = "auto";
                self.owner.FireNotification("SAMLRequestReceived", xml);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(self.samlAction, "accept"))
                    accept = true;
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(self.samlAction, "reject")) accept = false;
            } finally {
                self.notifyLock.Done();
            }
        }
    }

    /// <summary>
    /// Same decision rule as HandleRequestReceived, applied to status responses from the IdP.
    /// </summary>
    protected void HandleResponseReceived(object sender, SBXMLSAMLProtocol.TElSAMLStatusResponseType response, ref bool accept) {
        vUW self = this;

        if (self.notifyOnOperations && self.owner != null) {
            string xml;

            if (response != null && response.XMLElement != null)
                xml = response.XMLElement.OuterXML;
            else
                xml = "";

            self.notifyLock.WaitToWrite();

            try {
                self.samlAction = "auto";
                self.owner.FireNotification("SAMLResponseReceived", xml);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(self.samlAction, "accept"))
                    accept = true;
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(self.samlAction, "reject")) accept = false;
            } finally {
                self.notifyLock.Done();
            }
        }
    }

    /// <summary>
    /// Sends the response's TextValue without taking notifyLock, since no exchange field is written
    /// or read.
    /// </summary>
    protected void HandleResponsePrepared(object sender, SBXMLSAMLProtocol.TElSAMLStatusResponseType response) {
        vUW self = this;

        if (self.notifyOnOperations && self.owner != null) self.owner.FireNotification("SAMLResponsePrepared", response.TextValue);
    }

    protected void HandleBindingXMLPrepared(object sender, string xml) {
        vUW self = this;

        // Outgoing binding XML is reported under the SAMLRequestPrepared name.
        if (self.notifyOnOperations && self.owner != null) self.owner.FireNotification("SAMLRequestPrepared", xml);
    }

    protected void HandleBeforeBindingUse(object sender, SBXMLSAMLBind.TElSAMLBinding binding, SBXMLSAMLCommon.TSBSAMLBindingMode mode) {
    }

    protected void HandleResponseStatusCode(object sender, ref int code, ref string content, ref bool handled) {
    }

    /// <summary>
    /// Sends the owned holders' at_ values to the server. Called before every metadata save and
    /// during QT so the server uses the latest certificates. A null holder leaves that server
    /// certificate unchanged.
    /// </summary>
    protected void ApplyCertificates() {
        vUW self = this;

        if (self.ownSigningCert != null) self.server.SigningCertificate = self.ownSigningCert.at_;
        if (self.ownEncryptionCert != null) self.server.EncryptionCertificate = self.ownEncryptionCert.at_;
        if (self.ownMetaSigningCert != null) self.server.MetaSigningCertificate = self.ownMetaSigningCert.at_;
    }

    /// <summary>
    /// Registers one endpoint per non-empty IdP setting, in the order SSO, SLS, ARS, AQS. The
    /// shared binding variable is safe to reuse because ParseEndpoint resets it to 8 on each call.
    /// </summary>
    protected void AddIDPServices() {
        vUW self = this;
        int binding = 0;
        string ssoValue = self.idpSSO;
        int ssoLength;

        if ((object)ssoValue != null)
            ssoLength = ssoValue.Length;
        else {
            ssoLength = 0;
        }

        string location;
        SBXMLSAMLMetadata.TElSAMLEndpoint endpoint;

        if (ssoLength > 0) {
            // The location and binding come from ParseEndpoint; see there for the binding|location
            // form and what happens on an unknown binding.
            location = self.ParseEndpoint(self.idpSSO, ref binding);
            endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
            endpoint.Location = location;
            endpoint.Binding = (short)binding;
            self.server.AddIDPSingleSignOnService(endpoint);
        }

        string slsValue = self.idpSLS;
        int slsLength;

        if ((object)slsValue != null)
            slsLength = slsValue.Length;
        else {
            slsLength = 0;
        }

        if (slsLength > 0) {
            location = self.ParseEndpoint(self.idpSLS, ref binding);
            endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
            endpoint.Location = location;
            endpoint.Binding = (short)binding;
            self.server.AddIDPSingleLogoutService(endpoint);
        }

        string arsValue = self.idpARS;
        int arsLength;

        if ((object)arsValue != null)
            arsLength = arsValue.Length;
        else {
            arsLength = 0;
        }

        if (arsLength > 0) {
            location = self.ParseEndpoint(self.idpARS, ref binding);
            endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
            endpoint.Location = location;
            endpoint.Binding = (short)binding;
            self.server.AddIDPArtifactResolutionService(endpoint);
        }

        string aqsValue = self.idpAQS;
        int aqsLength;

        if ((object)aqsValue != null)
            aqsLength = aqsValue.Length;
        else {
            aqsLength = 0;
        }

        if (aqsLength > 0) {
            location = self.ParseEndpoint(self.idpAQS, ref binding);
            endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
            endpoint.Location = location;
            endpoint.Binding = (short)binding;
            self.server.AddIDPAttributeQueryService(endpoint);
        }
    }

    public bool b() => server.Active;

    public string j() => diskAdapter.BasePath;

    public void b(string value) => diskAdapter.BasePath = value;

    public string w() => server.Host;

    public void K(string value) => server.Host = value;

    public string I() => server.URL;

    public void w(string value) => server.URL = value;

    /// <summary>
    /// Joins the protected resources with ';' and drops the final character. Example: /a and /b
    /// give "/a;/b;", and removing from index 5 leaves "/a;/b".
    /// </summary>
    public string D() {
        string result = "";
        int last = server.ProtectedResources.Count - 1;
        int index = 0;

        if (index <= last) {
            last++;

            do {
                result = result + server.ProtectedResources[index] + ";";
                index++;
            } while (index != last);
        }

        string trimmed = result;
        string source = result;
        int length;

        if ((object)result != null)
            length = source.Length;
        else {
            length = 0;
        }

        return SBStrUtils.__Global.StringRemove(trimmed, length - 1);
    }

    public void D(string value) {
        // Commas are treated the same as semicolons. Example: "/a,/b;/c" becomes "/a;/b;/c" before
        // splitting.
        string normalized = SBStrUtils.__Global.StringReplace(value, ",", ";");
        string[] items = SBStrUtils.__Global.StringSplit(normalized, ';', true);
        // The list is cleared before refilling, so the new value replaces the old one instead of
        // adding to it.
        server.ProtectedResources.Clear();
        string[] itemsRef = items;
        int itemCount;

        if (items != null)
            itemCount = ((System.Array)itemsRef).Length;
        else {
            itemCount = 0;
        }

        int last = itemCount - 1;
        int index = 0;

        if (index <= last) {
            last++;

            do {
                server.ProtectedResources.Add(items[index]);
                index++;
            } while (index != last);
        }
    }

    public int r() => server.Port;

    public void V(int value) => server.Port = value;

    public lX N() => trustedCerts;

    /// <summary>
    /// Sets the trusted certificates by passing them into the owned list. Passing the current or
    /// owned list is ignored, which avoids feeding the owned list into itself. Null empties the
    /// owned list and makes N return null.
    /// </summary>
    public void q(lX value) {
        vUW self = this;

        if ((object)value == (object)self.trustedCerts || (object)value == (object)self.ownTrustedCerts) return;

        if (value != null) {
            // trustedCerts is repointed at the owned list, so the caller's object is never kept.
            // QT later copies ownTrustedCerts into storage only when ownTrustedCerts.E() is above
            // 0.
            self.ownTrustedCerts.tW((DQ)value);
            self.trustedCerts = self.ownTrustedCerts;
        } else {
            self.ownTrustedCerts.Clear();
            self.trustedCerts = null;
        }
    }

    public lX sT() => signingCerts;

    /// <summary>
    /// Same pattern as q for signing certificates: self and owned lists are ignored, non-null
    /// values go into ownSigningCerts, and null empties it.
    /// </summary>
    public void N(lX value) {
        vUW self = this;

        if ((object)value == (object)self.signingCerts || (object)value == (object)self.ownSigningCerts) return;

        if (value != null) {
            self.ownSigningCerts.tW((DQ)value);
            self.signingCerts = self.ownSigningCerts;
        } else {
            self.ownSigningCerts.Clear();
            self.signingCerts = null;
        }
    }

    public mA ss() => signingCert;

    /// <summary>
    /// Non-null values go into ownSigningCert through tG. Null invalidates the owned holder's at_,
    /// if any, and makes ss return null while the holder itself remains.
    /// </summary>
    public void g(mA value) {
        vUW self = this;

        // Only the current reference is compared. After a null assignment the current value is
        // null, so the next non-null value goes through tG again.
        if ((object)value == (object)self.signingCert) return;

        if (value != null) {
            self.ownSigningCert.tG((Dy)value);
            self.signingCert = self.ownSigningCert;
        } else {
            if (self.ownSigningCert.at_ != null) self.ownSigningCert.at_.Invalidate();
            self.signingCert = null;
        }
    }

    public mA sQ() => encryptionCert;

    /// <summary>
    /// Same pattern as g, applied to the encryption certificate holder.
    /// </summary>
    public void c(mA value) {
        vUW self = this;

        if ((object)value == (object)self.encryptionCert) return;

        if (value != null) {
            self.ownEncryptionCert.tG((Dy)value);
            self.encryptionCert = self.ownEncryptionCert;
        } else {
            if (self.ownEncryptionCert.at_ != null) self.ownEncryptionCert.at_.Invalidate();
            self.encryptionCert = null;
        }
    }

    public mA sg() => metaSigningCert;

    /// <summary>
    /// Same pattern as g, applied to the metadata signing certificate holder.
    /// </summary>
    public void H(mA value) {
        vUW self = this;

        if ((object)value == (object)self.metaSigningCert) return;

        if (value != null) {
            self.ownMetaSigningCert.tG((Dy)value);
            self.metaSigningCert = self.ownMetaSigningCert;
        } else {
            if (self.ownMetaSigningCert.at_ != null) self.ownMetaSigningCert.at_.Invalidate();
            self.metaSigningCert = null;
        }
    }

    public string sb() => server.MetadataURL;

    public void us(string value) => server.MetadataURL = value;

    public bool sY() => server.SignMetadata;

    public void uu(bool value) => server.SignMetadata = value;

    public bool sX() => server.UseTLS;

    public void ua(bool value) => server.UseTLS = value;

    public string su() => server.AssertionConsumerService;

    public void uf(string value) => server.AssertionConsumerService = value;

    public string sj() => server.SingleLogoutService;

    public void ul(string value) => server.SingleLogoutService = value;

    public string sw() => server.ArtifactResolutionService;

    public void uX(string value) => server.ArtifactResolutionService = value;

    public string so() => server.LogoutPage;

    public void um(string value) => server.LogoutPage = value;

    public string sm() => server.Issuer;

    public void uP(string value) => server.Issuer = value;

    public bool sI() => server.SignAuthnRequests;

    public void uR(bool value) => server.SignAuthnRequests = value;

    public bool sh() => server.SignLogoutRequests;

    public void ub(bool value) => server.SignLogoutRequests = value;

    public bool sf() => server.SignArtifactResolveRequests;

    public void ue(bool value) => server.SignArtifactResolveRequests = value;

    public string sp() => server.RedirectOnLogoutPage;

    public void uK(string value) => server.RedirectOnLogoutPage = value;

    /// <summary>
    /// The server's binding value is converted to an int by vrf.w. uw converts back with vrf.j, so
    /// the two use the same mapping.
    /// </summary>
    public int sv() => vrf.w(server.SPToIDPBinding);

    public void uw(int value) => server.SPToIDPBinding = vrf.j(value);

    public int sa() => vrf.w(server.PreferredIDPToSPBinding);

    public void uD(int value) => server.PreferredIDPToSPBinding = vrf.j(value);

    /// <summary>
    /// Binding sets are exposed as strings through vrf.g, and ui and uV parse them back with vrf.T.
    /// </summary>
    public string sD() => vrf.g(server.SingleLogoutServiceBindings);

    public void ui(string value) => server.SingleLogoutServiceBindings = vrf.T(value);

    public string sr() => vrf.g(server.AssertionConsumerServiceBindings);

    public void uV(string value) => server.AssertionConsumerServiceBindings = vrf.T(value);

    /// <summary>
    /// These accessors are set by HandleSSLError and can also be overwritten directly through uo
    /// and uq.
    /// </summary>
    public int sN() => errorOrigin;

    public void uo(int value) => errorOrigin = value;

    public int sC() => errorSeverity;

    public void uq(int value) => errorSeverity = value;

    /// <summary>
    /// The settings objects are created once in the constructor and have no setters; callers change
    /// them in place. QT reads tlsSettings and socketSettings when it starts the server.
    /// </summary>
    public WE sk() => socketSettings;

    public Wf se() => tlsSettings;

    public Zc sl() => additionalSettings;

    public bool sz() => dualStack;

    public void uJ(bool value) => dualStack = value;

    /// <summary>
    /// Reads a named setting. Names are compared with StringEquals and a true flag, and each value
    /// is formatted by oB().oi. Names not matched here go to base.td.
    /// </summary>
    protected override string td(string name) {
        vUW self = this;

        if (SBStrUtils.__Global.StringEquals(name, "SendBufferSize", true))
            return oB().oi((long)self.server.SendBufferSize);
        else if (SBStrUtils.__Global.StringEquals(name, "ServerName", true))
            return oB().oi(self.server.ServerName);
        else if (SBStrUtils.__Global.StringEquals(name, "MaxIssueInstantTimeDiff", true))
            return oB().oi((long)self.server.MaxIssueInstantTimeDiff);
        else if (SBStrUtils.__Global.StringEquals(name, "PortRangeFrom", true))
            return oB().oi((long)self.server.PortRangeFrom);
        else if (SBStrUtils.__Global.StringEquals(name, "PortRangeTo", true))
            return oB().oi((long)self.server.PortRangeTo);
        else if (SBStrUtils.__Global.StringEquals(name, "BoundPort", true))
            return oB().oi((long)self.server.BoundPort);
        else if (SBStrUtils.__Global.StringEquals(name, "SessionTTL", true))
            return oB().oi((long)self.server.SessionTTL);
        else if (SBStrUtils.__Global.StringEquals(name, "SessionTimeout", true)) return oB().oi((long)self.server.SessionTimeout); else if (SBStrUtils.__Global.StringEquals(name, "HandshakeTimeout", true))
            return oB().oi((long)self.server.HandshakeTimeout);
        else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
            return oB().oi(self.tempPath);
        else if (SBStrUtils.__Global.StringEquals(name, "DualStack", true)) return oB().oi(self.gr_); else if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true))
            return oB().oi(self.orgName);
        else if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true))
            return oB().oi(self.orgDisplayName);
        else if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true))
            return oB().oi(self.orgURL);
        else if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true))
            return oB().oi(self.orgLang);
        else if (SBStrUtils.__Global.StringEquals(name, "UseZeroIndexForDefaultServices", true)) return oB().oi(self.server.UseZeroIndexForDefaultServices); else if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true))
            return oB().oi(self.contactPerson);
        else if (SBStrUtils.__Global.StringEquals(name, "AttributeConsumingService", true))
            return oB().oi(self.attributeConsumingService);
        else if (SBStrUtils.__Global.StringEquals(name, "SigCanonicalizationMethod", true))
            return oB().oi(self.sigCanonMethod);
        else if (SBStrUtils.__Global.StringEquals(name, "SigAfterIssuer", true))
            return oB().oi(self.sigAfterIssuer);
        else if (SBStrUtils.__Global.StringEquals(name, "SigBeforeDescriptor", true)) return oB().oi(self.sigBeforeDescriptor); else if (SBStrUtils.__Global.StringEquals(name, "SigMethod", true))
            return oB().oi(self.sigMethod);
        else if (SBStrUtils.__Global.StringEquals(name, "SigDigestMethod", true))
            return oB().oi(self.sigDigestMethod);
        else if (SBStrUtils.__Global.StringEquals(name, "WantAssertionsSigned", true)) return oB().oi(self.server.WantAssertionsSigned); else if (SBStrUtils.__Global.StringEquals(name, "SignatureAlgorithm", true))
            return oB().oi(self.server.SignatureAlgorithm);
        else if (SBStrUtils.__Global.StringEquals(name, "IDPSSO", true))
            return oB().oi(self.idpSSO);
        else if (SBStrUtils.__Global.StringEquals(name, "IDPSLS", true))
            return oB().oi(self.idpSLS);
        else if (SBStrUtils.__Global.StringEquals(name, "IDPARS", true))
            return oB().oi(self.idpARS);
        else if (SBStrUtils.__Global.StringEquals(name, "IDPAQS", true))
            return oB().oi(self.idpAQS);
        else if (SBStrUtils.__Global.StringEquals(name, "SAMLAction", true))
            return oB().oi(self.samlAction);
        else if (SBStrUtils.__Global.StringEquals(name, "SAMLResourceProtected", true))
            return oB().oi(self.resourceProtected);
        else if (SBStrUtils.__Global.StringEquals(name, "SAMLResourceSpecial", true))
            return oB().oi(self.resourceSpecial);
        else if (SBStrUtils.__Global.StringEquals(name, "SAMLBuffer", true)) {
            // SAMLBuffer returns the whole current buffer, from 0 to its length, through Di.Q. A
            // null buffer gives a length of 0.
            Dr.Az settings = oB();
            byte[] buffer = self.samlBuffer;
            int start = 0;
            byte[] bufferRef = self.samlBuffer;
            int bufferLength;

            if (bufferRef != null)
                bufferLength = ((System.Array)bufferRef).Length;
            else {
                bufferLength = 0;
            }

            return settings.oi(Di.Q(buffer, start, bufferLength));
        } else if (SBStrUtils.__Global.StringEquals(name, "SAMLString", true))
            return oB().oi(SBStrUtils.__Global.UTF8ToStr(self.samlBuffer));
        else if (SBStrUtils.__Global.StringEquals(name, "NotifyOnOperations", true)) return oB().oi(self.notifyOnOperations); else return base.td(name);
    }

    /// <summary>
    /// Writes a named setting. Numeric and most boolean parses pass the current value as the
    /// fallback, while SigAfterIssuer and SigBeforeDescriptor fall back to true. BoundPort is
    /// readable in td but has no branch here, so writing it goes to base.s.
    /// </summary>
    protected override void s(string name, string value) {
        vUW self = this;

        if (SBStrUtils.__Global.StringEquals(name, "SendBufferSize", true))
            self.server.SendBufferSize = self.oB().tY(value, self.server.SendBufferSize);
        else if (SBStrUtils.__Global.StringEquals(name, "ServerName", true))
            self.server.ServerName = self.oB().A(value);
        else if (SBStrUtils.__Global.StringEquals(name, "MaxIssueInstantTimeDiff", true))
            self.server.MaxIssueInstantTimeDiff = self.oB().tY(value, self.server.MaxIssueInstantTimeDiff);
        else if (SBStrUtils.__Global.StringEquals(name, "PortRangeFrom", true))
            self.server.PortRangeFrom = self.oB().tY(value, self.server.PortRangeFrom);
        else if (SBStrUtils.__Global.StringEquals(name, "PortRangeTo", true))
            self.server.PortRangeTo = self.oB().tY(value, self.server.PortRangeTo);
        else if (SBStrUtils.__Global.StringEquals(name, "SessionTTL", true))
            self.server.SessionTTL = self.oB().tY(value, self.server.SessionTTL);
        else if (SBStrUtils.__Global.StringEquals(name, "SessionTimeout", true)) self.server.SessionTimeout = self.oB().tY(value, self.server.SessionTimeout); else if (SBStrUtils.__Global.StringEquals(name, "HandshakeTimeout", true))
            self.server.HandshakeTimeout = self.oB().tY(value, self.server.HandshakeTimeout);
        else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
            self.tempPath = self.oB().A(value);
        else if (SBStrUtils.__Global.StringEquals(name, "DualStack", true)) self.gr_ = self.oB().b(value, self.gr_); else if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true))
            self.orgName = self.oB().A(value);
        else if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true))
            self.orgDisplayName = self.oB().A(value);
        else if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true))
            self.orgURL = self.oB().A(value);
        else if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true))
            self.orgLang = self.oB().A(value);
        else if (SBStrUtils.__Global.StringEquals(name, "UseZeroIndexForDefaultServices", true)) self.server.UseZeroIndexForDefaultServices = self.oB().b(value, self.server.UseZeroIndexForDefaultServices); else if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true))
            self.contactPerson = self.oB().A(value);
        else if (SBStrUtils.__Global.StringEquals(name, "AttributeConsumingService", true))
            self.attributeConsumingService = self.oB().A(value);
        else if (SBStrUtils.__Global.StringEquals(name, "SigCanonicalizationMethod", true))
            self.sigCanonMethod = self.oB().A(value);
        else if (SBStrUtils.__Global.StringEquals(name, "SigAfterIssuer", true))
            self.sigAfterIssuer = self.oB().b(value, true);
        else if (SBStrUtils.__Global.StringEquals(name, "SigBeforeDescriptor", true)) self.sigBeforeDescriptor = self.oB().b(value, true); else if (SBStrUtils.__Global.StringEquals(name, "SigMethod", true))
            self.sigMethod = self.oB().A(value);
        else if (SBStrUtils.__Global.StringEquals(name, "SigDigestMethod", true))
            self.sigDigestMethod = self.oB().A(value);
        else if (SBStrUtils.__Global.StringEquals(name, "WantAssertionsSigned", true)) self.server.WantAssertionsSigned = self.oB().b(value, self.server.WantAssertionsSigned); else if (SBStrUtils.__Global.StringEquals(name, "SignatureAlgorithm", true))
            self.server.SignatureAlgorithm = self.oB().A(value);
        else if (SBStrUtils.__Global.StringEquals(name, "IDPSSO", true))
            self.idpSSO = self.oB().A(value);
        else if (SBStrUtils.__Global.StringEquals(name, "IDPSLS", true))
            self.idpSLS = self.oB().A(value);
        else if (SBStrUtils.__Global.StringEquals(name, "IDPARS", true))
            self.idpARS = self.oB().A(value);
        else if (SBStrUtils.__Global.StringEquals(name, "IDPAQS", true))
            self.idpAQS = self.oB().A(value);
        else if (SBStrUtils.__Global.StringEquals(name, "SAMLAction", true))
            self.samlAction = self.oB().A(value);
        else if (SBStrUtils.__Global.StringEquals(name, "SAMLResourceProtected", true))
            self.resourceProtected = self.oB().b(value, self.resourceProtected);
        else if (SBStrUtils.__Global.StringEquals(name, "SAMLResourceSpecial", true))
            self.resourceSpecial = self.oB().b(value, self.resourceSpecial);
        else if (SBStrUtils.__Global.StringEquals(name, "SAMLBuffer", true))
            self.samlBuffer = Di.xS(self.oB().A(value));
        else if (SBStrUtils.__Global.StringEquals(name, "SAMLString", true))
            self.samlBuffer = SBStrUtils.__Global.StrToUTF8(self.oB().A(value));
        else if (SBStrUtils.__Global.StringEquals(name, "NotifyOnOperations", true))
            self.notifyOnOperations = self.oB().b(value, self.notifyOnOperations); else base.s(name, value);
    }

    /// <summary>
    /// Objects the server depends on are created before the server and attached right after it.
    /// Each current certificate reference starts as its owned holder or list, and every event
    /// handler is subscribed before any setting can start the server.
    /// </summary>
    public vUW(object parent, object context) : base(parent, context) {
        // Any other parent type leaves owner null, which silences the handlers that check it.
        if (parent is vUk) owner = (vUk)parent;
        SBXMLSAMLCore.__Global.Initialize();
        tempPath = "";
        dualStack = false;
        // Matches the non-fatal severity that HandleSSLError uses, so sC reports 1 before any
        // error.
        errorSeverity = 1;
        sessionManager = new SBXMLSAMLCommon.TElMemorySessionManager();
        oneTimeUseCache = new SBSAMLServiceProvider.TElSAMLMemoryOneTimeUseCache();
        diskAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
        ownTrustedCerts = new lX();
        trustedCerts = ownTrustedCerts;
        trustedCertStorage = new SBCustomCertStorage.TElMemoryCertStorage();
        ownSigningCerts = new lX();
        signingCerts = ownSigningCerts;
        signingCertStorage = new SBCustomCertStorage.TElMemoryCertStorage();
        server = new SBSAMLServiceProvider.TElSimpleSAMLSPServer();
        server.SessionManager = sessionManager;
        server.AssertionsOneTimeUseCache = oneTimeUseCache;
        ownSigningCert = new mA();
        signingCert = ownSigningCert;
        ownMetaSigningCert = new mA();
        metaSigningCert = ownMetaSigningCert;
        ownEncryptionCert = new mA();
        encryptionCert = ownEncryptionCert;
        server.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(HandleAccept);
        server.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(HandleConnect);
        server.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(HandleDisconnect);
        server.OnResourceRequested += new SBXMLSAMLCommon.TSBSAMLResourceRequestedEvent(HandleResourceRequested);
        server.OnResourceOpen += new SBXMLSAMLCommon.TSBSAMLResourceOpenEvent(HandleResourceOpen);
        server.OnResourceRead += new SBXMLSAMLCommon.TSBSAMLResourceReadEvent(HandleResourceRead);
        server.OnResourceClose += new SBXMLSAMLCommon.TSBSAMLResourceCloseEvent(HandleResourceClose);
        server.OnSSLError += new SBUtils.TSBErrorEvent(HandleSSLError);
        // Create and destroy share one handler, which tells them apart by the session's Stage.
        server.OnSessionCreate += new SBXMLSAMLCommon.TSBSAMLSessionEvent(HandleSessionEvent);
        server.OnSessionDestroy += new SBXMLSAMLCommon.TSBSAMLSessionEvent(HandleSessionEvent);
        server.OnMetadataPrepared += new SBXMLSAMLCommon.TSBSAMLMetadataPreparedEvent(HandleMetadataPrepared);
        server.OnChangeSessionStage += new SBSAMLServiceProvider.TSBSAMLChangeSPSessionStageEvent(HandleChangeSessionStage);
        server.OnResponderError += new SBXMLSAMLCommon.TSBSAMLResponderErrorEvent(HandleResponderError);
        server.OnLogout += new SBXMLSAMLCommon.TSBSAMLLogoutEvent(HandleLogout);
        server.OnRequestPrepared += new SBXMLSAMLCommon.TSBSAMLRequestPreparedEvent(HandleRequestPrepared);
        server.OnRequestReceived += new SBXMLSAMLCommon.TSBSAMLRequestReceivedEvent(HandleRequestReceived);
        server.OnResponseReceived += new SBXMLSAMLCommon.TSBSAMLResponseReceivedEvent(HandleResponseReceived);
        server.OnResponsePrepared += new SBXMLSAMLCommon.TSBSAMLResponsePreparedEvent(HandleResponsePrepared);
        server.OnBindingXMLPrepared += new SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent(HandleBindingXMLPrepared);
        server.OnBeforeBindingUse += new SBXMLSAMLCommon.TSBSAMLBeforeBindingUseEvent(HandleBeforeBindingUse);
        server.OnResponseStatusCode += new SBXMLSAMLCommon.TSBSAMLResponseStatusCodeEvent(HandleResponseStatusCode);
        socketSettings = new WE();
        tlsSettings = new WP();
        additionalSettings = new Zc();
        sigCanonMethod = "";
        sigAfterIssuer = true;
        sigBeforeDescriptor = false;
        sigMethod = "";
        sigDigestMethod = "";
        notifyLock = new SBSharedResource.TElSharedResource();
        notifyOnOperations = false;
        idpSSO = "";
        idpSLS = "";
        idpARS = "";
        idpAQS = "";
        samlAction = "";
        resourceProtected = false;
        resourceSpecial = false;
        // Initialised the same way HandleResourceRead resets it before each read notification.
        samlBuffer = Di.w();
        AZ.D().x();
    }

    /// <summary>
    /// Passes each owned object to Di.L and stores the result back, beginning with the server and
    /// ending with notifyLock, then calls base.oh. trustedCerts, signingCerts and the current
    /// certificate fields are not handled here because they alias the owned objects.
    /// </summary>
    public override void oh() {
        vUW self = this;
        object item = self.server;
        Di.L(ref item);
        self.server = (SBSAMLServiceProvider.TElSimpleSAMLSPServer)item;
        item = self.sessionManager;
        Di.L(ref item);
        self.sessionManager = (SBXMLSAMLCommon.TElCustomSessionManager)item;
        item = self.oneTimeUseCache;
        Di.L(ref item);
        self.oneTimeUseCache = (SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache)item;
        item = self.trustedCertStorage;
        Di.L(ref item);
        self.trustedCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)item;
        item = self.ownTrustedCerts;
        Di.L(ref item);
        self.ownTrustedCerts = (lX)item;
        item = self.signingCertStorage;
        Di.L(ref item);
        self.signingCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)item;
        item = self.ownSigningCerts;
        Di.L(ref item);
        self.ownSigningCerts = (lX)item;
        item = self.ownSigningCert;
        Di.L(ref item);
        self.ownSigningCert = (mA)item;
        item = self.ownEncryptionCert;
        Di.L(ref item);
        self.ownEncryptionCert = (mA)item;
        item = self.ownMetaSigningCert;
        Di.L(ref item);
        self.ownMetaSigningCert = (mA)item;
        item = self.diskAdapter;
        Di.L(ref item);
        self.diskAdapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter)item;
        item = self.socketSettings;
        Di.L(ref item);
        self.socketSettings = (WE)item;
        item = self.tlsSettings;
        Di.L(ref item);
        self.tlsSettings = (WP)item;
        item = self.additionalSettings;
        Di.L(ref item);
        self.additionalSettings = (Zc)item;
        item = self.notifyLock;
        Di.L(ref item);
        self.notifyLock = (SBSharedResource.TElSharedResource)item;
        base.oh();
    }

    /// <summary>
    /// Certificates are applied first so the saved metadata reflects the current holders. Any
    /// exception from saving is handed to fQ.S with a message.
    /// </summary>
    public void uN(string path) {
        vUW self = this;
        try {
            self.ApplyCertificates();
            self.server.SaveMetadata(path);
        } catch (System.Exception ex) {
            fQ.S(ex, "Failed to save the SAMP SP metadata to a file");
        }
    }

    /// <summary>
    /// Loads IdP metadata from a file path. An exception is handed to fQ.S with a message.
    /// </summary>
    public void ut(string path) {
        vUW self = this;
        try {
            self.server.LoadIDPMetadata(path);
        } catch (System.Exception ex) {
            fQ.S(ex, "Failed to load the SAMP IdP metadata from a file");
        }
    }

    /// <summary>
    /// Stream form of uN with the same certificate step and error handling.
    /// </summary>
    public void ug(System.IO.Stream stream) {
        vUW self = this;
        try {
            self.ApplyCertificates();
            self.server.SaveMetadata(stream);
        } catch (System.Exception ex) {
            fQ.S(ex, "Failed to save the SAMP SP metadata to a file");
        } finally {
        }
    }

    /// <summary>
    /// Stream form of ut with the same error handling.
    /// </summary>
    public void uc(System.IO.Stream stream) {
        vUW self = this;
        try {
            self.server.LoadIDPMetadata(stream);
        } catch (System.Exception ex) {
            fQ.S(ex, "Failed to load the SAMP IdP metadata from a file");
        } finally {
        }
    }

    /// <summary>
    /// Starts the server. Each step configures the server before Active is set, so calling this
    /// while active is reported first, and the O hooks see the adapter and server fully configured.
    /// </summary>
    public void QT() {
        vUW self = this;
        string basePath = self.diskAdapter.BasePath;
        int basePathLength;

        if ((object)basePath != null)
            basePathLength = basePath.Length;
        else {
            basePathLength = 0;
        }

        // Both preconditions go to Di.w with a code and a message before any state is touched.
        if (basePathLength == 0) Di.w(30408707, "Base directory property is not set");
        if (self.server.Active) Di.w(1048579, "The server is already in active state");
        // The cached metadata is reset under the manager's lock so a restart uses freshly
        // configured settings.
        self.sessionManager.Lock();

        try {
            self.sessionManager.ResetCachedMetadata();
        } finally {
            self.sessionManager.Unlock();
        }

        // TLS settings are applied through tlsSettings.U, and IPv6 use is taken from
        // socketSettings.JJ().
        self.tlsSettings.U(self.server);
        self.server.UseIPv6 = self.socketSettings.JJ();
        self.server.SocketSettings.DualStack = self.dualStack;

        // The storages are filled and attached only when the owned lists have entries. With empty
        // lists the server keeps whatever storage it already had.
        if (self.ownTrustedCerts != null && self.ownTrustedCerts.E() > 0) {
            lm.m(self.ownTrustedCerts, self.trustedCertStorage, true);
            self.server.CertStorage = self.trustedCertStorage;
        }

        if (self.ownSigningCerts != null && self.ownSigningCerts.E() > 0) {
            lm.m(self.ownSigningCerts, self.signingCertStorage, true);
            self.server.SigningCertStorage = self.signingCertStorage;
        }

        self.ApplyCertificates();
        self.AddIDPServices();
        // Hands the adapter to the O hook under a fixed name before the protected resource list is
        // built.
        self.O(0, "SAMLSPServer.BeforeDiskAdapterUse.DiskAdapter", self.diskAdapter);

        // When no resources are listed, each entry under the base path with FileType 1 is added.
        // Backslashes become slashes and a leading slash is added, so docs\a.html becomes
        // /docs/a.html.
        if (self.server.ProtectedResources.Count == 0) {
            SBCustomFSAdapter.TElVFSEntryInformationList entries;
            int result = self.diskAdapter.EnumDirectoryEntries("/", "*.*", true, out entries);
            // A nonzero enumeration result goes to Di.w with that code before the entries are
            // read.
            if (result != 0) Di.w(result, "Failed to list the base directory");
            int last = entries.Count - 1;
            int index = 0;

            if (index <= last) {
                last++;

                do {
                    SBCustomFSAdapter.TElVFSEntryInformation entry = entries[index];
                    if ((int)entry.FileType == 1) {
                        string fileName = SBStrUtils.__Global.StringReplace(entry.FullName, "\\", "/");
                        if (!SBStrUtils.__Global.StringStartsWith(fileName, "/"))
                            fileName = "/" + fileName;

                        self.server.ProtectedResources.Add(fileName);
                    }

                    index++;
                } while (index != last);
            }
        }

        // Failures in the hook or in activation are handed to fQ.S with a start message.
        try {
            self.O(0, "SAMLSPServer.BeforeStartServer.SAMLSPServer", self.server);
            self.server.Active = true;
        } catch (System.Exception ex) {
            fQ.S(ex, "Failed to start the server");
        }
    }

    /// <summary>
    /// Deactivates only if active. The finally block clears both certificate storages even when
    /// stopping fails, so the next QT refills them from the owned lists.
    /// </summary>
    public void Qs() {
        vUW self = this;

        try {
            if (self.server.Active) {
                try {
                    self.server.Active = false;
                } catch (System.Exception ex) {
                    fQ.S(ex, "Failed to stop the server");
                }
            }
        } finally {
            self.trustedCertStorage.Clear();
            self.signingCertStorage.Clear();
        }
    }

    /// <summary>
    /// Wraps sz and uJ so the DualStack named setting and the public accessors read and write the
    /// same dualStack field.
    /// </summary>
    [Dv]
    protected bool gr_ {
        get {
            vUW self = this;
            return self.sz();
        }
        set {
            vUW self = this;
            self.uJ(value);
        }
    }

    /// <summary>
    /// Every instance uses the single static Xb.N as its settings descriptor.
    /// </summary>
    public override Dr.Az oB() => vUW.Xb.N;

    /// <summary>
    /// Splits value at the first '|' into a binding name and a location. Binding defaults to 8 and
    /// location to the whole value. Both change only if vrf.b accepts the name, so "X|loc" with an
    /// unknown X keeps binding 8 and the full string as location.
    /// </summary>
    private string ParseEndpoint(string value, ref int binding) {
        binding = 8;
        string location = value;
        int separatorPos = SBStrUtils.__Global.StringIndexOf(value, '|');

        if (separatorPos >= 0) {
            string bindingName = SBStrUtils.__Global.StringSubstring(value, 0, separatorPos - 0);
            // This substring starts after the '|', so the location leaves out the separator.
            string rest = SBStrUtils.__Global.StringSubstring(value, separatorPos + 1);

            try {
                binding = vrf.b(bindingName);
                location = rest;
            } catch (System.Exception) {
            }
        }

        return location;
    }

    /// <summary>
    /// Factory registered for this type: oR reports vUW, C builds an instance from a parent and
    /// context, and N is the one shared instance.
    /// </summary>
    public class Xb : fl.Ay {
        internal static readonly vUW.Xb N;

        public Xb() {
        }

        public override System.Type oR() => typeof(vUW);

        static Xb() => N = new vUW.Xb();

        public override object C(object parent, object context) => new vUW(parent, context);

        public override void on() => base.on();

        public override void ov() => base.ov();
    }
}
}
