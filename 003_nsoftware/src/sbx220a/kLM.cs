/*
 * Wraps a SecureBlackbox simple SAML identity provider server. The constructor builds the server
 * with in-memory session, password and artifact stores, and routes its events to handlers that
 * forward them to an optional kLJ owner, which can change accept decisions, credential results,
 * emitted XML and published metadata. Settings reach the server either through paired accessor
 * methods or through the name-keyed vI and z overrides. Organisation, contact and signature-method
 * values are kept locally and only applied when metadata is prepared. Fz configures TLS, sockets,
 * certificate storages and client authentication before activating, dh deactivates and empties the
 * storages, and oI passes every object the constructor created through xx.C.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace sbx220a {
    public class kLM : kEp {
        /// <summary>
        /// Receives every forwarded event. It stays null when the constructor's first argument is
        /// not a kLJ, and each handler then skips forwarding.
        /// </summary>
        protected kLJ owner;
        protected SBSAMLIdentityProvider.TElSimpleSAMLIdPServer server;
        protected SBXMLSAMLCommon.TElCustomSessionManager sessionManager;
        protected SBSAMLIdentityProvider.TElSAMLIDPCustomAuthSource authSource;
        protected SBXMLSAMLCommon.TElCustomArtifactStorage artifactStorage;
        /// <summary>
        /// The holder is created once in the constructor and kept, while the list field is either
        /// the holder itself or null after p is given null. Fz passes the holder and
        /// serverCertStorage to kNS.i only when holder.B() is above zero.
        /// </summary>
        protected kka serverCertListHolder;
        protected kka serverCertList;
        protected SBCustomCertStorage.TElMemoryCertStorage serverCertStorage;
        /// <summary>
        /// Same holder and list pairing as the server list, set through K and passed with
        /// signingCertStorage to kNS.i by Fz.
        /// </summary>
        protected kka signingCertListHolder;
        protected kka signingCertList;
        protected SBCustomCertStorage.TElMemoryCertStorage signingCertStorage;
        /// <summary>
        /// Each kkG pair works like the lists: the holder lives as long as this object, and its a
        /// member is what ApplyCertificates hands to the server. The plain field is either the
        /// holder or null after its setter was given null.
        /// </summary>
        protected kkG signingCertHolder;
        protected kkG signingCert;
        protected kkG encryptionCertHolder;
        protected kkG encryptionCert;
        protected kkG metaSigningCertHolder;
        protected kkG metaSigningCert;
        protected kkG confirmationCertHolder;
        protected kkG confirmationCert;
        /// <summary>
        /// When true, Fz configures the server but never sets Active.
        /// </summary>
        protected bool offlineMode;
        /// <summary>
        /// Set by HandleSSLError: errorOrigin is 1 for remote and 0 for local errors, and
        /// errorSeverity is 2 for fatal and 1 otherwise. The constructor starts severity at 1.
        /// </summary>
        protected int errorOrigin;
        protected int errorSeverity;
        protected string tempPath;
        protected bool dualStack;
        /// <summary>
        /// Read by Fz: 0 turns client authentication off, 1 requests a client certificate and any
        /// other value requires one.
        /// </summary>
        protected int clientAuth;
        protected qz socketSettings;
        protected xN tlsSettings;
        protected kNi securitySettings;
        /// <summary>
        /// These values stay here until HandleMetadataPrepared writes them into the entity
        /// descriptor. contactPerson holds ';'-separated key=value pairs.
        /// </summary>
        protected string organizationName;
        protected string organizationDisplayName;
        protected string organizationURL;
        protected string organizationLang;
        protected string contactPerson;
        /// <summary>
        /// An empty method string leaves the signature handler's own setting in place, and a
        /// non-empty one is converted from its URI when metadata is prepared. sigAfterIssuer is
        /// applied every time and defaults to true.
        /// </summary>
        protected string canonicalizationMethod;
        protected bool sigAfterIssuer;
        protected string signatureMethod;
        protected string digestMethod;

        /// <summary>
        /// Lets the owner veto an incoming connection. accept is turned into the bool array that
        /// FireAccept takes and is read back afterwards, so whatever the owner leaves there becomes
        /// the server's decision. With no owner the server's value is untouched.
        /// </summary>
        protected void HandleAccept(
          object sender,
          SBSocket.TElSocket socket,
          ref bool accept
        ) {
            if (owner != null) {
                bool[] acceptRef = xx.gi(accept);
                owner.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
                accept = xx.gn(acceptRef);
            }
        }

        protected void HandleConnect(
          object sender,
          long connectionId,
          SBSocket.TElSocket socket
        ) {
            if (owner != null) owner.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
        }

        /// <summary>
        /// Disconnect events carry no id, so it is read from the sender when that is an IdP session
        /// thread. Any other sender yields -1.
        /// </summary>
        protected void HandleDisconnect(object sender) {
            if (owner != null) {
                long connectionId;
                if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) connectionId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).ConnectionId;
                else connectionId = -1L;
                owner.FireDisconnect(connectionId);
            }
        }

        /// <summary>
        /// Origin and severity are recorded before notifying, so an owner's FireError handler can
        /// already read them through Fe and FM. The error is reported with an empty message.
        /// </summary>
        protected void HandleSSLError(
          object sender, int errorCode, bool fatal, bool remote
        ) {
            if (fatal) errorSeverity = 2;
            else errorSeverity = 1;
            if (remote) errorOrigin = 1;
            else errorOrigin = 0;
            if (owner != null) owner.FireError(errorCode, "");
        }

        protected void HandleSessionEvent(
          object sender,
          SBXMLSAMLCommon.TElSAMLSession session
        ) {
            // idpSession and thread come from as-casts and are dereferenced directly, so this
            // handler expects an IdP session and a SAML session thread as sender.
            if (owner == null) return;
            SBSAMLIdentityProvider.TElSAMLIDPSession idpSession = session as SBSAMLIdentityProvider.TElSAMLIDPSession;
            SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread =
              sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread;
            // Stage 0 is treated as session creation and stage 13 as session teardown, matching
            // the two events wired to this handler. Other stages raise nothing.
            if ((int) idpSession.Stage == 0) owner.FireSessionEstablished(thread.ConnectionId, idpSession.Login);
            else if ((int) idpSession.Stage == 13) owner.FireSessionClosed(thread.ConnectionId);
        }

        /// <summary>
        /// Customises the metadata the server is about to publish, then lets the owner edit its
        /// XML. Nothing is done unless the root is an entity descriptor. The organisation element
        /// is only added when organizationName is non-empty, so display name and URL are dropped
        /// without it, and all three share organizationLang.
        /// </summary>
        protected void HandleMetadataPrepared(
          object sender,
          SBXMLSAMLMetadata.TElSAMLMetadata metadata,
          ref bool handled
        ) {
            if (!(metadata.RootElement is SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement)) return;
            SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement entity =
              metadata.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement;
            string
              orgName = organizationName;
            int
              orgNameLength;
            if (orgName != null) orgNameLength = orgName.Length;
            else {
                orgNameLength = 0;
            }
            if (orgNameLength > 0) {
                entity.Organization = new SBXMLSAMLMetadata.TElSAMLOrganizationElement();
                SBXMLSAMLMetadata.TElSAMLOrganizationNameElement
                  nameElement = new SBXMLSAMLMetadata.TElSAMLOrganizationNameElement();
                nameElement.Value = organizationName;
                nameElement.Lang = organizationLang;
                entity.Organization.OrganizationNames.Add(nameElement);
                string
                  orgDisplayName = organizationDisplayName;
                int
                  orgDisplayNameLength;
                if (orgDisplayName != null) orgDisplayNameLength = orgDisplayName.Length;
                else {
                    orgDisplayNameLength = 0;
                }
                if (orgDisplayNameLength > 0) {
                    SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement
                      displayNameElement = new SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement();
                    displayNameElement.Value = organizationDisplayName;
                    displayNameElement.Lang = organizationLang;
                    entity.Organization.OrganizationDisplayNames.Add(
                      displayNameElement
                    );
                }
                string orgURL = organizationURL;
                int orgURLLength;
                if (orgURL != null) orgURLLength = orgURL.Length;
                else {
                    orgURLLength = 0;
                }
                if (orgURLLength > 0) {
                    SBXMLSAMLMetadata.TElSAMLOrganizationURLElement
                      urlElement = new SBXMLSAMLMetadata.TElSAMLOrganizationURLElement();
                    urlElement.Value = organizationURL;
                    urlElement.Lang = organizationLang;
                    entity.Organization.OrganizationURLs.Add(
                      urlElement
                    );
                }
            }
            string
              contactValue = contactPerson;
            int
              contactLength;
            if (contactValue != null) contactLength = contactValue.Length;
            else {
                contactLength = 0;
            }
            if (contactLength > 0) {
                SBXMLSAMLMetadata.TElSAMLContactPersonElement
                  contact = new SBXMLSAMLMetadata.TElSAMLContactPersonElement();
                // The contact starts as sctOther, so a missing or unrecognised type value leaves
                // it as Other.
                contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
                string[]
                  parts = xx.B(contactPerson, ';', true);
                string[] partsRef = parts;
                int partCount;
                if (parts != null) partCount = partsRef.Length;
                else {
                    partCount = 0;
                }
                // The do-while runs index from 0 to partCount-1. lastIndex is bumped to partCount
                // to act as the stop value, and the whole loop is skipped when there are no parts.
                int
                  lastIndex = partCount - 1;
                int
                  index = 0;
                if (index <= lastIndex) {
                    lastIndex++;
                    do {
                        string
                          part = parts[index];
                        int
                          partLength;
                        if (part != null) partLength = part.Length;
                        else {
                            partLength = 0;
                        }
                        // Empty parts, such as one left by a trailing ';', are skipped.
                        if (partLength == 0) { } else {
                            // The part is split around the '=' position from xx.O: text before it
                            // forms the key and text after it the value. Only keyLower is matched
                            // against the lower-case names below.
                            int
                              separatorPos = xx.O(parts[index], "=");
                            string
                              key = xx.B(xx.u(parts[index], xx.h(), separatorPos - xx.N() - 1));
                            string
                              keyLower = xx.gU(key);
                            string
                              value = xx.E(parts[index], separatorPos + 1);
                            // Company, given name and surname are overwritten when repeated, while
                            // email and telephone add one entry per part.
                            if (SBStrUtils.__Global.StringEquals(
                                keyLower,
                                "type"
                              )) {
                                // A later recognised type overrides an earlier one, and an
                                // unrecognised value changes nothing.
                                value = xx.B(xx.gU(value));
                                if (SBStrUtils.__Global.StringEquals(
                                      value,
                                      "technical"
                                    )) contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctTechnical;
                                else if (SBStrUtils.__Global.StringEquals(
                                           value,
                                           "support"
                                         )) contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctSupport;
                                else if (SBStrUtils.__Global.StringEquals(
                                           value,
                                           "administrative"
                                         )) contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctAdministrative;
                                else if (SBStrUtils.__Global.StringEquals(
                                           value,
                                           "billing"
                                         )) contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctBilling;
                                else if (SBStrUtils.__Global.StringEquals(
                                           value,
                                           "other"
                                         )) contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
                            }
                            else if (SBStrUtils.__Global.StringEquals(
                                     keyLower,
                                     "company"
                                   )) contact.Company = value;
                            else if (SBStrUtils.__Global.StringEquals(
                                     keyLower,
                                     "email"
                                   )) contact.EmailAddresses.Add(value);
                            else if (SBStrUtils.__Global.StringEquals(
                                     keyLower,
                                     "telephone"
                                   )) contact.TelephoneNumbers.Add(value);
                            else if (SBStrUtils.__Global.StringEquals(
                                     keyLower,
                                     "givenname"
                                   )) contact.GivenName = value;
                            else if (SBStrUtils.__Global.StringEquals(
                                     keyLower,
                                     "surname"
                                   )) contact.SurName = value;
                            else {
                                // Any other key becomes an extension element. The prefix test uses
                                // keyLower but the cut removes the ten prefix characters from key,
                                // so the tag keeps its case: "extension.ns.Tag=v" leaves key
                                // "ns.Tag".
                                if (SBStrUtils.__Global.StringStartsWith(
                                      keyLower,
                                      "extension."
                                    )) key = xx.E(key, xx.h() + 10);
                                // The last dot splits namespace from tag, so "a.b.Tag" gives
                                // namespace "a.b" and tag "Tag". A key with no dot gets an empty
                                // namespace.
                                separatorPos = SBStrUtils.__Global.StringLastIndexOf(key, '.');
                                string
                                  tagNamespace;
                                string
                                  tagName;
                                if (!(separatorPos < 0)) {
                                    // The namespace length is separatorPos, so with "ns.tag"
                                    // (separatorPos 2) it takes "ns".
                                    tagNamespace = SBStrUtils.__Global.StringSubstring(key, 0, separatorPos);
                                    tagName = SBStrUtils.__Global.StringSubstring(key, separatorPos + 1);
                                }
                                else {
                                    tagNamespace = "";
                                    tagName = key;
                                }
                                SBXMLSAMLCore.TElSAMLElement
                                  extension = new SBXMLSAMLCore.TElSAMLSimpleValueElement();
                                (extension as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagName = tagName;
                                (extension as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagContent = value;
                                (extension as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagNamespace = tagNamespace;
                                contact.Extensions.Add(extension);
                            }
                        }
                        index++;
                    } while (index != lastIndex);
                }
                // The contact is added once whenever contactPerson is non-empty, even if every
                // part was skipped.
                entity.ContactPersons.Add(
                  contact
                );
            }
            // Signature options apply only when the metadata's handler is a signature handler.
            // sigAfterIssuer is always set there, and the three method URIs only when non-empty.
            if (metadata.Handler is SBXMLSAMLCore.TElSAMLSignatureHandler) {
                string
                  canonValue = canonicalizationMethod;
                int
                  canonLength;
                if (canonValue != null) canonLength = canonValue.Length;
                else {
                    canonLength = 0;
                }
                if (canonLength > 0) (metadata.Handler as
                             SBXMLSAMLCore.TElSAMLSignatureHandler).
                  CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(
                    canonicalizationMethod
                  );
                (metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureAfterIssuer =
                  sigAfterIssuer;
                string
                  sigValue = this.signatureMethod;
                int
                  sigLength;
                if (sigValue != null) sigLength = sigValue.Length;
                else {
                    sigLength = 0;
                }
                if (sigLength > 0) (metadata.Handler as
                             SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureMethod = SBXMLSec.
                    __Global.URIToSignatureMethod(this.signatureMethod);
                string
                  digestValue = digestMethod;
                int
                  digestLength;
                if (digestValue != null) digestLength = digestValue.Length;
                else {
                    digestLength = 0;
                }
                if (digestLength > 0) (metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).DigestMethod = SBXMLSec.
                  __Global.URIToDigestMethod(
                    digestMethod
                  );
            }
            // With an owner, the metadata is serialised, read out as bytes, decoded from UTF-8 and
            // offered to FireMetadataRequest, which may rewrite the text.
            if (owner != null) {
                MemoryStream
                  stream = new MemoryStream();
                byte[]
                  data;
                object
                  streamObj;
                try {
                    metadata.SaveToStream(stream);
                    data = SBStreams.__Global.StreamReadAll(stream);
                }
                finally {
                    // stream goes through xx.C in finally, so this also happens when SaveToStream
                    // or StreamReadAll throws.
                    streamObj = stream;
                    xx.C(ref streamObj);
                    stream = (MemoryStream) streamObj;
                }
                long
                  connectionId;
                // connectionId is -1 when the sender is not a SAML session thread, as in the other
                // handlers.
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                else connectionId = -1L;
                string[]
                  metadataRef = xx.gv(
                    SBStrUtils.__Global.UTF8ToStr(data)
                  );
                owner.FireMetadataRequest(connectionId, metadataRef);
                // The owner's text is re-encoded to UTF-8. Non-empty text is loaded back into the
                // metadata with handled left false.
                data = SBStrUtils.__Global.StrToUTF8(xx.gw(metadataRef));
                byte[] dataRef = data;
                int dataLength;
                if (data != null) dataLength = dataRef.Length;
                else {
                    dataLength = 0;
                }
                // Empty text after the event, for example when the owner clears it, sets handled
                // to true.
                if (dataLength > 0) {
                    stream = new MemoryStream();
                    try {
                        try {
                            SBStreams.__Global.StreamWrite(stream, data);
                            // The position is reset to 0 after writing; otherwise LoadFromStream
                            // would begin reading at the end of the written data.
                            SBStreams.__Global.SetStreamPosition(stream, 0L);
                            metadata.LoadFromStream(stream);
                            handled = false;
                        } catch (Exception) {
                            handled = true;
                        }
                    }
                    finally {
                        streamObj = stream;
                        xx.C(ref streamObj);
                        stream = (MemoryStream) streamObj;
                    }
                }
                else handled = true;
            }
        }

        /// <summary>
        /// Lets the owner inspect or replace outgoing XML. kind is 1 for an assertion and 2
        /// otherwise, and the xml ref receives whatever string the owner leaves in the array.
        /// </summary>
        protected void HandleBindingXMLPrepared(
          object sender,
          bool isAssertion,
          string messageType,
          ref string xml
        ) {
            if (owner != null) {
                long connectionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                else connectionId = -1L;
                int kind;
                if (isAssertion) kind = 1;
                else kind = 2;
                string[] xmlRef = xx.gv(xml);
                owner.FireAssertionCreated(connectionId, kind, messageType, xmlRef);
                xml = xx.gw(xmlRef);
            }
        }

        /// <summary>
        /// Mirror of HandleBindingXMLPrepared for incoming XML. It uses the same kind values and
        /// the same array round-trip, so the owner can replace the received text.
        /// </summary>
        protected void HandleBindingXMLReceived(
          object sender,
          bool isAssertion,
          ref string xml
        ) {
            if (owner != null) {
                long connectionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                else connectionId = -1L;
                int kind;
                if (isAssertion) kind = 1;
                else kind = 2;
                string[] xmlRef = xx.gv(xml);
                owner.FireAssertionReceived(connectionId, kind, xmlRef);
                xml = xx.gw(xmlRef);
            }
        }

        /// <summary>
        /// Credential checks are delegated to the owner through the same array round-trip as
        /// accept. login, password and identifier are passed as given, and without an owner valid
        /// keeps the server's value.
        /// </summary>
        protected void HandleVerifyCredentials(
          object sender,
          string login,
          string password,
          string identifier,
          ref bool valid
        ) {
            if (owner != null) {
                long connectionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                else connectionId = -1L;
                bool[] validRef = xx.gi(valid);
                owner.FireVerifyCredentials(connectionId, login, password, identifier, validRef);
                valid = xx.gn(validRef);
            }
        }

        /// <summary>
        /// The notification text is host, a colon, and xx.gr applied to the port.
        /// </summary>
        protected void HandleListeningStarted(
          object sender,
          string host,
          int port
        ) {
            if (owner != null) owner.FireNotification(
                  "ListeningStarted",
                  host + ":" + xx.gr(
                    port
                  )
                );
        }

        protected void HandleListeningStopped(
          object sender,
          string host,
          int port
        ) {
            if (owner != null) owner.FireNotification(
                  "ListeningStopped",
                  host + ":" + xx.gr(
                    port
                  )
                );
        }

        /// <summary>
        /// The error code is taken from a TCP server error first, then from any other library
        /// error, and otherwise falls back to a fixed code. zH.w is called with that same fallback
        /// code and text whether or not an owner exists.
        /// </summary>
        protected void HandleException(
          object sender,
          Exception error
        ) {
            if (owner != null) {
                int errorCode;
                if (error is SBTCPServer.EElTCPServerError) errorCode = (error as SBTCPServer.EElTCPServerError).ErrorCode;
                else if (error is SBBaseClasses.ESecureBlackboxError) errorCode = (error as SBBaseClasses.ESecureBlackboxError).ErrorCode;
                else errorCode = 425721857;
                owner.FireError(errorCode, error.Message);
            }
            zH.w(error, 425721857, "Server listener error");
        }

        /// <summary>
        /// Copies each holder's a member into the matching server certificate property. Ya, Ni and
        /// Fz call this, so setter changes reach the server only at those points.
        /// </summary>
        protected void ApplyCertificates() {
            if (signingCertHolder != null) server.SigningCertificate
              = signingCertHolder.a;
            if (encryptionCertHolder != null) server.EncryptionCertificate
              = encryptionCertHolder.a;
            if (metaSigningCertHolder != null) server.MetaSigningCertificate = metaSigningCertHolder.a;
            if (confirmationCertHolder != null) server.ConfirmationCertificate = confirmationCertHolder.a;
        }

        /// <summary>
        /// Host, URL, Port and the service accessors below read and write the server's properties
        /// directly. Only offline mode, client auth, the method strings and the error fields live
        /// in this class.
        /// </summary>
        public bool F() {
            return server.Active;
        }

        public string d() {
            return server.Host;
        }

        public void N(string value) {
            server.Host = value;
        }

        public string B() {
            return server.URL;
        }

        public void F(string value) {
            server.URL = value;
        }

        public int O() {
            return server.Port;
        }

        public void u(int value) {
            server.Port = value;
        }

        public bool A() {
            return offlineMode;
        }

        public void d(bool value) {
            offlineMode = value;
        }

        public kka W() {
            return serverCertList;
        }

        /// <summary>
        /// Setting the current list or the holder itself does nothing. Any other non-null list is
        /// loaded into the holder with vl, and the field points back at the holder. Null clears the
        /// holder and nulls the field, but the holder is kept for later use and for Fz's count
        /// check.
        /// </summary>
        public void p(kka value) {
            if (value == serverCertList) return; else if (value == serverCertListHolder) return;
            else if (value != null) {
                serverCertListHolder.vl(value);
                serverCertList = serverCertListHolder;
            }
            else {
                serverCertListHolder.Clear();
                serverCertList = null;
            }
        }

        public kka R() {
            return signingCertList;
        }

        /// <summary>
        /// Same rules as p, applied to the signing certificate list.
        /// </summary>
        public void K(kka value) {
            if (value == signingCertList) return; else if (value == signingCertListHolder) return;
            else if (value != null) {
                signingCertListHolder.vl(value);
                signingCertList = signingCertListHolder;
            }
            else {
                signingCertListHolder.Clear();
                signingCertList = null;
            }
        }

        public kkG x() {
            return signingCert;
        }

        /// <summary>
        /// A non-null value is loaded into signingCertHolder by vc, and the field points at the
        /// holder. Null invalidates the holder's certificate object but keeps it as holder.a, which
        /// ApplyCertificates still passes to the server.
        /// </summary>
        public void M(kkG value) {
            if (value == signingCert) return; else if (value != null) {
                signingCertHolder.vc(value);
                signingCert = signingCertHolder;
            }
            else {
                if (signingCertHolder.a != null) signingCertHolder.a.Invalidate();
                signingCert = null;
            }
        }

        public kkG u() {
            return encryptionCert;
        }

        /// <summary>
        /// Same pattern as M, for the encryption certificate.
        /// </summary>
        public void Q(kkG value) {
            if (value == encryptionCert) return; else if (value != null) {
                encryptionCertHolder.vc(value);
                encryptionCert = encryptionCertHolder;
            }
            else {
                if (encryptionCertHolder.a != null) encryptionCertHolder.a.Invalidate();
                encryptionCert = null;
            }
        }

        public kkG K() {
            return metaSigningCert;
        }

        /// <summary>
        /// Same pattern as M, for the metadata signing certificate.
        /// </summary>
        public void G(kkG value) {
            if (value == metaSigningCert) return; else if (value != null) {
                metaSigningCertHolder.vc(value);
                metaSigningCert = metaSigningCertHolder;
            }
            else {
                if (metaSigningCertHolder.a != null) metaSigningCertHolder.a.Invalidate();
                metaSigningCert = null;
            }
        }

        public string M() {
            return server.MetadataURL;
        }

        public void Yi(string value) {
            server.MetadataURL = value;
        }

        public bool y() {
            return server.SignMetadata;
        }

        public void YY(bool value) {
            server.SignMetadata = value;
        }

        public string p() {
            return server.SingleSignOnService;
        }

        public void YN(string value) {
            server.SingleSignOnService = value;
        }

        public string Fh() {
            return server.SingleLogoutService;
        }

        public void YS(string value) {
            server.SingleLogoutService = value;
        }

        public string FF() {
            return server.ArtifactResolutionService;
        }

        public void Yr(string value) {
            server.ArtifactResolutionService = value;
        }

        public string Fd() {
            return server.AttributeQueryService;
        }

        public void YF(string value) {
            server.AttributeQueryService = value;
        }

        public bool FB() {
            return server.SignResponse;
        }

        public void Yu(bool value) {
            server.SignResponse = value;
        }

        public bool Fv() {
            return server.SignAssertions;
        }

        public void Yc(bool value) {
            server.SignAssertions = value;
        }

        public bool FS() {
            return server.EncryptAssertions;
        }

        public void YX(bool value) {
            server.EncryptAssertions = value;
        }

        public bool FO() {
            return server.AllowIDPSSO;
        }

        public void Yd(bool value) {
            server.AllowIDPSSO = value;
        }

        /// <summary>
        /// Binding lists are converted between the server's binding set and text by kLb.N and
        /// kLb.h.
        /// </summary>
        public string FA() {
            return kLb.N(server.SingleLogoutServiceBindings);
        }

        public void Yp(string value) {
            server.SingleLogoutServiceBindings = kLb.h(value);
        }

        public string Fq() {
            return kLb.N(server.SingleSignOnServiceBindings);
        }

        public void Yt(string value) {
            server.SingleSignOnServiceBindings = kLb.h(value);
        }

        /// <summary>
        /// Preferred response bindings are exposed as integers through kLb.R and kLb.V.
        /// </summary>
        public int FW() {
            return kLb.R(server.PreferredSingleSignOnResponseBinding);
        }

        public void YK(int value) {
            server.PreferredSingleSignOnResponseBinding
              = kLb.V(value);
        }

        public int FR() {
            return kLb.R(server.PreferredSingleLogoutResponseBinding);
        }

        public void YM(int value) {
            server.PreferredSingleLogoutResponseBinding
              = kLb.V(value);
        }

        public string Fc() {
            return server.IDPSSOPage;
        }

        public void Yb(string value) {
            server.IDPSSOPage = value;
        }

        public string FI() {
            return server.AuthFormTemplate;
        }

        public void YQ(string value) {
            server.AuthFormTemplate = value;
        }

        public int Ft() {
            return server.LoginAttemptsLimit;
        }

        public void YH(int value) {
            server.LoginAttemptsLimit = value;
        }

        public int Fx() {
            return clientAuth;
        }

        /// <summary>
        /// Only stored here; Fz maps the value onto ClientAuthentication and AuthenticationLevel
        /// when starting.
        /// </summary>
        public void Yw(int value) {
            clientAuth = value;
        }

        public string Fn() {
            return canonicalizationMethod;
        }

        public void Yl(string value) {
            canonicalizationMethod = value;
        }

        public string Fl() {
            return digestMethod;
        }

        public void YJ(string value) {
            digestMethod = value;
        }

        public string Fu() {
            return signatureMethod;
        }

        public void Yo(string value) {
            signatureMethod = value;
        }

        public string FK() {
            return server.IDPSSOPageContent;
        }

        public void Ye(string value) {
            server.IDPSSOPageContent = value;
        }

        public int Fe() {
            return errorOrigin;
        }

        /// <summary>
        /// Lets callers overwrite the values that HandleSSLError recorded.
        /// </summary>
        public void YG(int value) {
            errorOrigin = value;
        }

        public int FM() {
            return errorSeverity;
        }

        public void Yv(int value) {
            errorSeverity = value;
        }

        /// <summary>
        /// These settings objects are created once in the constructor. Fz takes UseIPv6 from
        /// socketSettings and passes the server to tlsSettings.O.
        /// </summary>
        public qz Fy() {
            return socketSettings;
        }

        public xi FJ() {
            return tlsSettings;
        }

        public kNi Fp() {
            return securitySettings;
        }

        /// <summary>
        /// Reads an extra setting by name. For example, "SessionTimeout" returns
        /// server.SessionTimeout converted by oc().oa. BoundPort has a read branch here but no
        /// write branch in z, and names not listed go to base.vI.
        /// </summary>
        protected override string vI(string name) {
            if (xx.B(name, "AssertionsOneTimeUse")) return oc().oa(
                   server.AssertionsOneTimeUse
                 );
            else if (xx.B(name, "ServerName")) return oc().oa(
                     server.ServerName
                   );
            else if (xx.B(name, "MaxIssueInstantTimeDiff")) return oc().oa(
                     server.MaxIssueInstantTimeDiff
                   );
            else if (xx.B(name, "AssertionsTTL")) return oc().oa(
                     server.AssertionsTTL
                   );
            else if (xx.B(name, "DefaultPassiveAuthnContextClassRef")) return oc().oa(
                     server.DefaultPassiveAuthnContextClassRef
                   );
            else if (xx.B(name, "SubjectConfirmationMethod")) return oc().oa(
                     server.SubjectConfirmationMethod
                   );
            else if (xx.B(name, "DefaultNameIDPolicyFormat")) return oc().oa(
                     server.DefaultNameIDPolicyFormat
                   );
            else if (xx.B(name, "NotBeforeTimeout")) return oc().oa(
                     server.NotBeforeTimeout
                   );
            else if (xx.B(name, "PortRangeFrom")) return oc().oa(
                     server.PortRangeFrom
                   );
            else if (xx.B(name, "PortRangeTo")) return oc().oa(
                     server.PortRangeTo
                   );
            else if (xx.B(name, "BoundPort")) return oc().oa(
                     server.BoundPort
                   );
            else if (xx.B(name, "SessionTTL")) return oc().oa(
                     server.SessionTTL
                   );
            else if (xx.B(name, "SessionTimeout")) return oc().oa(
                     server.SessionTimeout
                   );
            else if (xx.B(name, "HandshakeTimeout")) return oc().oa(
                     server.HandshakeTimeout
                   );
            else if (xx.B(name, "TempPath")) return oc().oa(tempPath);
            else if (xx.B(name, "DualStack")) return oc().oa(dualStack);
            else if (xx.B(name, "OrganizationName")) return oc().oa(organizationName);
            else if (xx.B(name, "OrganizationDisplayName")) return oc().oa(
                     organizationDisplayName
                   );
            else if (xx.B(name, "OrganizationURL")) return oc().oa(organizationURL);
            else if (xx.B(name, "OrganizationLang")) return oc().oa(organizationLang);
            else if (xx.B(name, "ContactPerson")) return oc().oa(contactPerson);
            else if (xx.B(name, "SigAfterIssuer")) return oc().oa(sigAfterIssuer);
            else return base.vI(name);
        }

        /// <summary>
        /// Writes an extra setting by name, converting the text through oc(): h is used for the
        /// local bool fields and B for the local strings. BoundPort has no branch, so setting it
        /// goes to base.z, as do unknown names.
        /// </summary>
        protected override void z(string name, string value) {
            if (xx.B(name, "AssertionsOneTimeUse")) server.AssertionsOneTimeUse = oc()
                .h(value);
            else if (xx.B(name, "ServerName")) server.ServerName = oc().B(value);
            else if (xx.B(name, "MaxIssueInstantTimeDiff")) server.MaxIssueInstantTimeDiff = oc()
                .R(
                  value
                );
            else if (xx.B(name, "AssertionsTTL")) server.AssertionsTTL = oc().R(value);
            else if (xx.B(name, "DefaultPassiveAuthnContextClassRef")) server.DefaultPassiveAuthnContextClassRef = oc().
                  B(
                    value
                  );
            else if (xx.B(name, "SubjectConfirmationMethod")) server.SubjectConfirmationMethod = oc()
                .B(
                  value
                );
            else if (xx.B(name, "DefaultNameIDPolicyFormat")) server.DefaultNameIDPolicyFormat = oc()
                                                              .
                                                              B(
                                                                value
                                                              );
            else if (xx.B(name, "NotBeforeTimeout")) server.NotBeforeTimeout = oc().R(value);
            else if (xx.B(name, "PortRangeFrom")) server.PortRangeFrom = oc().R(value);
            else if (xx.B(name, "PortRangeTo")) server.PortRangeTo = oc().R(value);
            else if (xx.B(name, "SessionTTL")) server.SessionTTL = oc().R(value);
            else if (xx.B(name, "SessionTimeout")) server.SessionTimeout = oc().R(value);
            else if (xx.B(name, "HandshakeTimeout")) server.HandshakeTimeout = oc().R(value);
            else if (xx.B(name, "TempPath")) tempPath = oc().B(value);
            else if (xx.B(name, "DualStack")) dualStack = oc().h(value);
            else if (xx.B(name, "OrganizationName")) organizationName = oc().B(value);
            else if (xx.B(name, "OrganizationDisplayName")) organizationDisplayName = oc().B(value);
            else if (xx.B(name, "OrganizationURL")) organizationURL = oc().B(value);
            else if (xx.B(name, "OrganizationLang")) organizationLang = oc().B(value);
            else if (xx.B(name, "ContactPerson")) contactPerson = oc().B(value);
            else if (xx.B(name, "SigAfterIssuer")) sigAfterIssuer = oc().h(value);
            else base.z(name, value);
        }

        /// <summary>
        /// The owner is taken from b only when b is a kLJ. SBXMLSAMLCore is initialised before any
        /// SAML object is built, and the stores are created before the server so they can be
        /// attached to it at once. Every list and certificate field starts out pointing at its
        /// holder. Both session create and destroy events go to HandleSessionEvent, which tells
        /// them apart by stage.
        /// </summary>
        public kLM(object b, object j) : base(b, j) {
            if (b is kLJ) owner = (kLJ) b;
            SBXMLSAMLCore.__Global.Initialize();
            offlineMode = false;
            tempPath = "";
            dualStack = false;
            errorSeverity = 1;
            sessionManager = new SBXMLSAMLCommon.TElMemorySessionManager();
            authSource = new SBSAMLIdentityProvider.TElSAMLIDPPasswordMemoryAuthSource();
            artifactStorage = new SBXMLSAMLCommon.TElMemoryArtifactStorage();
            serverCertListHolder = new kka();
            serverCertList = serverCertListHolder;
            serverCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
            signingCertListHolder = new kka();
            signingCertList = signingCertListHolder;
            signingCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
            signingCertHolder = new kkG();
            signingCert = signingCertHolder;
            encryptionCertHolder = new kkG();
            encryptionCert = encryptionCertHolder;
            metaSigningCertHolder = new kkG();
            metaSigningCert = metaSigningCertHolder;
            confirmationCertHolder = new kkG();
            confirmationCert = confirmationCertHolder;
            canonicalizationMethod = "";
            sigAfterIssuer = true;
            signatureMethod = "";
            digestMethod = "";
            server = new SBSAMLIdentityProvider.TElSimpleSAMLIdPServer();
            server.SessionManager = sessionManager;
            server.AuthSource = authSource;
            server.ArtifactStorage = artifactStorage;
            server.OnAccept += HandleAccept;
            server.OnConnect += HandleConnect;
            server.OnDisconnect += HandleDisconnect;
            server.OnSSLError += HandleSSLError;
            server.OnSessionCreate += HandleSessionEvent;
            server.OnSessionDestroy += HandleSessionEvent;
            server.OnMetadataPrepared += HandleMetadataPrepared;
            server.OnBindingXMLPrepared += HandleBindingXMLPrepared;
            server.OnBindingXMLReceived += HandleBindingXMLReceived;
            server.OnVerifyCredentials += HandleVerifyCredentials;
            server.OnListeningStarted += HandleListeningStarted;
            server.OnListeningStopped += HandleListeningStopped;
            server.OnException += HandleException;
            socketSettings = new qz();
            tlsSettings = new xN();
            securitySettings = new kNi();
            kNf.L().N();
        }

        /// <summary>
        /// Each owned object is passed through xx.C and the result is stored back in its field. The
        /// order is the server first, then the stores, certificate holders, auth source and
        /// settings objects, with base.oI last.
        /// </summary>
        public override void oI() {
            object
              item = server;
            xx.C(ref item);
            server = (SBSAMLIdentityProvider.TElSimpleSAMLIdPServer) item;
            item = sessionManager;
            xx.C(ref item);
            sessionManager = (SBXMLSAMLCommon.TElCustomSessionManager) item;
            item = artifactStorage;
            xx.C(ref item);
            artifactStorage = (SBXMLSAMLCommon.TElCustomArtifactStorage) item;
            item = serverCertStorage;
            xx.C(ref item);
            serverCertStorage = (SBCustomCertStorage.TElMemoryCertStorage) item;
            item = serverCertListHolder;
            xx.C(ref item);
            serverCertListHolder = (kka) item;
            item = signingCertStorage;
            xx.C(ref item);
            signingCertStorage = (SBCustomCertStorage.TElMemoryCertStorage) item;
            item = signingCertListHolder;
            xx.C(ref item);
            signingCertListHolder = (kka) item;
            item = signingCertHolder;
            xx.C(ref item);
            signingCertHolder = (kkG) item;
            item = encryptionCertHolder;
            xx.C(ref item);
            encryptionCertHolder = (kkG) item;
            item = metaSigningCertHolder;
            xx.C(ref item);
            metaSigningCertHolder = (kkG) item;
            item = confirmationCertHolder;
            xx.C(ref item);
            confirmationCertHolder = (kkG) item;
            item = authSource;
            xx.C(ref item);
            authSource = (SBSAMLIdentityProvider.TElSAMLIDPCustomAuthSource) item;
            item = socketSettings;
            xx.C(ref item);
            socketSettings = (qz) item;
            item = tlsSettings;
            xx.C(ref item);
            tlsSettings = (xN) item;
            item = securitySettings;
            xx.C(ref item);
            securitySettings = (kNi) item;
            base.oI();
        }

        /// <summary>
        /// Certificates are applied first so the saved metadata reflects the current ones. Failures
        /// are handed to zH.vn with a message.
        /// </summary>
        public void Ya(string fileName) {
            try {
                ApplyCertificates();
                server.SaveMetadata(fileName);
            } catch (Exception error) {
                zH.vn(error, "Failed to save the SAMP SP metadata to a file");
            }
        }

        /// <summary>
        /// Loads a service provider's metadata from a file and registers it, returning the result
        /// of AddServiceProvider. If loading or adding throws, the info object goes through xx.C
        /// and the exception is rethrown; on success it is not passed to xx.C here.
        /// </summary>
        public int Yz(string fileName) {
            SBSAMLIdentityProvider.TElSAMLServiceProviderInfo
              providerInfo = new SBSAMLIdentityProvider.TElSAMLServiceProviderInfo();
            try {
                providerInfo.LoadMetadata(fileName);
                return server.AddServiceProvider(providerInfo);
            } catch (Exception) {
                object
                  item = providerInfo;
                xx.C(ref item);
                providerInfo = (SBSAMLIdentityProvider.TElSAMLServiceProviderInfo) item;
                throw;
            }
        }

        /// <summary>
        /// Stream variant of Ya, with the same certificate step and error handling.
        /// </summary>
        public void Ni(Stream stream) {
            try {
                try {
                    ApplyCertificates();
                    server.SaveMetadata(stream);
                } catch (Exception error) {
                    zH.vn(error, "Failed to save the SAMP SP metadata to a file");
                }
            } finally {
            }
        }

        public void NY(int index) {
            server.RemoveServiceProvider(index);
        }

        /// <summary>
        /// Builds an IdP-initiated SSO link for the service provider at spIndex and returns the
        /// result of AddIdPSSOLink. On failure the link goes through xx.C and the exception is
        /// rethrown.
        /// </summary>
        public int y(int spIndex, string url, string relayState) {
            SBSAMLIdentityProvider.TElSAMLIdPSSOLink
              link = new SBSAMLIdentityProvider.TElSAMLIdPSSOLink();
            try {
                link.URL = url;
                link.RelayState = relayState;
                link.SPIndex = spIndex;
                return server.AddIdPSSOLink(link);
            } catch (Exception) {
                object
                  item = link;
                xx.C(ref item);
                link = (SBSAMLIdentityProvider.TElSAMLIdPSSOLink) item;
                throw;
            }
        }

        public void NN(int index) {
            server.RemoveIdPSSOLink(index);
        }

        /// <summary>
        /// Adds a user with an empty email, so no email identifier is set.
        /// </summary>
        public void y(string login, string password) {
            C(login, "", password);
        }

        /// <summary>
        /// Adds the login to the in-memory password source. A non-empty email is also set as the
        /// login's identifier under the SAML 2.0 email name-ID format; a null or empty email adds
        /// none.
        /// </summary>
        public void C(
          string login,
          string email,
          string password
        ) {
            authSource.Add(login, password);
            string
              emailValue = email;
            int
              emailLength;
            if (email != null) emailLength = emailValue.Length;
            else {
                emailLength = 0;
            }
            if (emailLength > 0) authSource.SetIdentifier(
                         login,
                         "urn:oasis:names:tc:SAML:2.0:nameid-format:email",
                         email
                       );
        }

        public void NS(string login) {
            authSource.Remove(login);
        }

        public void Fg() {
            authSource.Clear();
        }

        /// <summary>
        /// Reads the organisation and contact fields that vI also exposes, calling StringEquals
        /// with true as its third argument. Unknown names return an empty string.
        /// </summary>
        public string Nr(string name) {
            if (SBStrUtils.__Global.StringEquals(
                  name,
                  "ContactPerson",
                  true
                )) return contactPerson;
            else if (SBStrUtils.__Global.StringEquals(
                       name,
                       "OrganizationName",
                       true
                     )) return organizationName;
            else if (SBStrUtils.__Global.StringEquals(
                       name,
                       "OrganizationDisplayName",
                       true
                     )) return organizationDisplayName;
            else if (SBStrUtils.__Global.StringEquals(
                       name,
                       "OrganizationURL",
                       true
                     )) return organizationURL;
            else if (SBStrUtils.__Global.StringEquals(
                       name,
                       "OrganizationLang",
                       true
                     )) return organizationLang;
            else return "";
        }

        /// <summary>
        /// Writes the same five fields, and unknown names are ignored. New values appear in
        /// metadata prepared afterwards.
        /// </summary>
        public void T(
          string name,
          string value
        ) {
            if (SBStrUtils.__Global.StringEquals(
                  name,
                  "ContactPerson",
                  true
                )) contactPerson = value;
            else if (SBStrUtils.__Global.StringEquals(
                       name,
                       "OrganizationName",
                       true
                     )) organizationName = value;
            else if (SBStrUtils.__Global.StringEquals(
                       name,
                       "OrganizationDisplayName",
                       true
                     )) organizationDisplayName = value;
            else if (SBStrUtils.__Global.StringEquals(
                       name,
                       "OrganizationURL",
                       true
                     )) organizationURL = value;
            else if (SBStrUtils.__Global.StringEquals(
                       name,
                       "OrganizationLang",
                       true
                     )) organizationLang = value;
        }

        /// <summary>
        /// Passes a raw request to ProcessGenericRequest after calling h with the server, and
        /// returns the filled response through xx.ge.
        /// </summary>
        public byte[] NF(byte[] request) {
            byte[] response = null;
            h(0, "SAMLSPServer.BeforeProcessGenericRequest.SAMLSPServer", server);
            server.ProcessGenericRequest(request, ref response);
            return xx.ge(response);
        }

        /// <summary>
        /// Starts the server; xx.T is called with an error when it is already active. TLS, IPv6 and
        /// dual-stack options are applied first. Next come the certificate storages, which are
        /// attached only when their holders have entries, then the certificates and client
        /// authentication.
        /// </summary>
        public void Fz() {
            if (server.Active) xx.T(
                 1048579,
                 "The server is already in active state"
               );
            tlsSettings.O(server);
            server.UseIPv6 = socketSettings.ou();
            server.SocketSettings.DualStack = dualStack;
            // The holder is checked, not the list field. After p(null) the holder is cleared, so
            // the storage is not attached.
            if (serverCertListHolder != null ? serverCertListHolder.B() > 0 : false) {
                kNS.i(
                  serverCertListHolder,
                  serverCertStorage,
                  true
                );
                server.CertStorage = serverCertStorage;
            }
            if (signingCertListHolder != null ? signingCertListHolder.B() > 0 : false) {
                kNS.i(
                  signingCertListHolder,
                  signingCertStorage,
                  true
                );
                server.SigningCertStorage = signingCertStorage;
            }
            ApplyCertificates();
            // clientAuth 0 disables client authentication, 1 requests a certificate, and any other
            // value, such as 2, requires one.
            if (clientAuth == 0) server.ClientAuthentication = false;
            else {
                server.ClientAuthentication = true;
                if (clientAuth == 1) server.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
                else server.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
            }
            // This h call runs after all configuration and before activation.
            h(
              0,
              "SAMLIdPServer.BeforeStartServer.SAMLIdPServer",
              server
            );
            // In offline mode the method stops here with everything configured. Start failures are
            // passed to zH.vn.
            if (!offlineMode) {
                try {
                    server.Active = true;
                } catch (Exception error) {
                    zH.vn(error, "Failed to start the server");
                }
            }
        }

        /// <summary>
        /// Stops the server if it is active. The finally block empties both certificate storages
        /// even when stopping fails, and Fz passes the holders to them again on the next start.
        /// </summary>
        public void dh() {
            try {
                if (server.Active) {
                    try {
                        server.Active = false;
                    } catch (Exception error) {
                        zH.vn(error, "Failed to stop the server");
                    }
                }
            } finally {
                serverCertStorage.Clear();
                signingCertStorage.Clear();
            }
        }

        /// <summary>
        /// Returns the shared ct instance, which vI and z use for value conversion.
        /// </summary>
        public override xR.rz oc() {
            return kLM.ct.Instance;
        }
        /// <summary>
        /// Factory for this class: ol reports typeof(kLM) and vX builds a new kLM from owner and
        /// context. One static Instance is created by the static constructor.
        /// </summary>
        public class ct : kEp.Fi {
            internal static readonly kLM.ct Instance;
            public ct() { }
            public override Type ol() {
                return typeof(kLM);
            }
            static ct() {
                Instance = new kLM.ct();
            }
            public override object vX(
              object owner,
              object context
            ) {
                return new kLM(owner, context);
            }
            public override void oe() {
                base.oe();
            }
            public override void ot() {
                base.ot();
            }
        }
    }
}
