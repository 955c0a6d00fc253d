using System;
using sbx220G;
using System.IO;
using SBXMLCore;
using SBXMLSec;

namespace sbx220G
{
public class oIT: wd
{
public class PP: wd.Oj
                        {
		#region PP
		#region property Instance
        internal static readonly PP Instance = new PP();
        #endregion
        public PP(): base()
        {
        }
        #region method Nf
        public override Type Nf()
        {
		return typeof(oIT);
        }
        #endregion
        #region method A
        public override object A(object owner, object options)
        {
        return new oIT(owner, options);
        }
        #endregion
        #region method NC
        public override void NC()
        {
        base.NC();
        }
        #endregion
        #region method NJ
        public override void NJ()
        {
        base.NJ();
        }
        #endregion
	#endregion
                        }
protected oIY component;
protected SBDiskFSAdapter.TElDiskFileSystemAdapter diskAdapter;
protected wj clientBuffers;
protected bool offlineMode;
protected SBSAMLServiceProvider.TElSimpleSAMLSPServer server;
protected SBXMLSAMLCommon.TElCustomSessionManager sessionManager;
protected SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache oneTimeUseCache;
protected Zg ownTrustedCertificates;
protected Zg trustedCertificates;
protected SBCustomCertStorage.TElMemoryCertStorage trustedCertStorage;
protected Zg ownSigningCertificates;
protected Zg signingCertificates;
protected SBCustomCertStorage.TElMemoryCertStorage signingCertStorage;
protected Zo ownSigningCertificate;
protected Zo signingCertificate;
protected Zo ownEncryptionCertificate;
protected Zo encryptionCertificate;
protected Zo ownMetaSigningCertificate;
protected Zo metaSigningCertificate;
protected int errorOrigin;
protected int errorSeverity;
protected string tempPath;
protected fP socketSettings;
protected fk tlsSettings;
protected ZT auxSettings;
protected bool dualStack;
protected string organizationName;
protected string organizationDisplayName;
protected string organizationURL;
protected string organizationLang;
protected string contactPerson;
protected string attributeConsumingService;
protected string sigCanonicalizationMethod;
protected bool sigAfterIssuer;
protected bool sigBeforeDescriptor;
protected string sigMethod;
protected string sigDigestMethod;
protected string idpSSO;
protected string idpSLS;
protected string idpARS;
protected string idpAQS;
protected string samlAction;
protected bool samlResourceProtected;
protected bool samlResourceSpecial;
protected Byte[] samlBuffer;
protected SBSharedResource.TElSharedResource notificationLock;
protected bool notifyOnOperations;
protected Int32 clientAuth;
protected void HandleAccept(object sender, SBSocket.TElSocket socket, ref bool accept)
{
if (component != null)
{
// The ref flag is boxed into a one-element array so the host can change it, and the result is
// copied back afterwards.
bool[] acceptRef = sbx220G.Hl.tQ(accept);
component.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
accept = sbx220G.Hl.tw(acceptRef);
}
}

protected void HandleConnect(object sender, Int64 connectionId, SBSocket.TElSocket socket)
{
if (component != null)
component.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
}

protected void HandleDisconnect(object sender)
{
if (component != null)
{
Int64 connectionId;
if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
connectionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ConnectionId;
else
connectionId = -1;
component.FireDisconnect(connectionId);
}
}

/// <summary>
/// In notification mode the ref flags travel through shared fields that the host's handler reads
/// and writes as SAMLResourceProtected and SAMLResourceSpecial. The lock keeps concurrent
/// connections from mixing those values.
/// </summary>
protected void HandleResourceRequested(object sender, string url, ref bool isProtected, ref bool isSpecial, ref int code)
{
if (component != null)
{
if (notifyOnOperations)
{
notificationLock.WaitToWrite();
try
{
samlResourceProtected = isProtected;
samlResourceSpecial = isSpecial;
component.FireNotification("SAMLResourceRequested", url);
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
Int64 connectionId;
if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
else
connectionId = -1;
bool[] protectedRef = sbx220G.Hl.tQ(isProtected);
bool[] specialRef = sbx220G.Hl.tQ(isSpecial);
Int32[] codeRef = sbx220G.Hl.NY(code);
component.FireResourceRequest(connectionId, url, protectedRef, specialRef, codeRef);
isProtected = sbx220G.Hl.tw(protectedRef);
isSpecial = sbx220G.Hl.tw(specialRef);
code = sbx220G.Hl.Nl(codeRef);
}

}

}

/// <summary>
/// In notification mode the host picks an action through SAMLAction. "reject" gives a null handle.
/// "override" gives an oIj carrying the URL whose data arrives via SAMLResourceRead. Any other
/// value, including the default "auto", opens the file from disk for reading with writes denied.
/// </summary>
protected void HandleResourceOpen(object sender, string url, ref object handle)
{
object fileHandle = null;

string action = "auto";

if (component != null)
{
if (notifyOnOperations)
{
notificationLock.WaitToWrite();
try
{
samlAction = action;
component.FireNotification("SAMLResourceOpen", url);
action = samlAction;
}
finally
{
notificationLock.Done();
}

}
else
if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
{
Int64 connectionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ConnectionId;
// For custom responses the host answers 1 (the default) to open. The handle is then only a
// non-null marker, because content comes from the client buffer rather than a file.
if ((sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).CustomResponse)
{
Int32[] openRef = sbx220G.Hl.NY(1);
component.FireResourceOpen(connectionId, url, openRef);
if (sbx220G.Hl.Nl(openRef) == 1)
handle = new object();
else
handle = null;

return;
}

}

}

if (SBStrUtils.__Global.StringEqualsIgnoreCase(action, "reject"))
handle = null;
else
if (SBStrUtils.__Global.StringEqualsIgnoreCase(action, "override"))
{
oIj resource = new oIj();
resource.k = url;
resource.w = false;
handle = resource;
}
else
{
int error = diskAdapter.FileOpen(url, 1, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref fileHandle);
if (error != 0)
handle = null;
else
handle = fileHandle;
}

}

/// <summary>
/// Three read paths. In the custom-response path the host supplies the whole body through the
/// per-connection client buffer. In the override path data comes from the SAMLBuffer setting.
/// Otherwise the file is read from disk.
/// </summary>
protected void HandleResourceRead(object sender, object handle, ref Byte[] buffer, ref int count)
{
int error = 0;
if ((!notifyOnOperations) && (component != null) && (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread))
{
Int64 connectionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ConnectionId;
if ((sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).CustomResponse)
{
try
{
Int32[] readRef = sbx220G.Hl.NY(1);
component.FireResourceRead(connectionId, count, readRef);
if (sbx220G.Hl.Nl(readRef) == 1)
{
Byte[] data = clientBuffers.n(connectionId, "");
count = (data != null)?data.Length:0;
SBBufferUtils.__Global.SBMove(data, 0, buffer, 0, count);
}
else
count = 0;
}
finally
{
// The client buffer is cleared in the finally block, so each read consumes it. The host must set
// it again before the next read or the read returns nothing more.
clientBuffers.u(connectionId, "");
}

return;
}

}

// Bytes left over from a previous notification are served before the host is asked again. For
// example, if the host supplies 10000 bytes and count is 4096, the reads return 4096, then 4096,
// then 1808, and only then is a new notification fired.
if ((notifyOnOperations) && (handle is oIj))
{
oIj resource = handle as oIj;
Byte[] pending = resource.j;
int pendingLength = (pending != null)?pending.Length:0;
if (pendingLength > 0)
{
int chunk = (int) SBUtils.__Global.Min(pendingLength, count);
count = chunk;
sbx220G.Hl.k(resource.j, 0, buffer, 0, chunk);
resource.j = sbx220G.Hl.F(pending, chunk, pendingLength - chunk);
}
else
if (resource.w)
count = 0;
else
{
notificationLock.WaitToWrite();
try
{
// SAMLBuffer is emptied before the notification. A handler that sets nothing therefore marks the
// resource finished (w = true), and every later read returns 0.
this.samlBuffer = sbx220G.Hl.tC();
component.FireNotification("SAMLResourceRead", resource.k);
Byte[] data = this.samlBuffer;
int dataLength = (data != null)?data.Length:0;
if (dataLength == 0)
{
resource.w = true;
count = 0;
}
else
{
int chunk = (int) SBUtils.__Global.Min(dataLength, count);
count = chunk;
sbx220G.Hl.k(this.samlBuffer, 0, buffer, 0, chunk);
resource.j = sbx220G.Hl.F(data, chunk, dataLength - chunk);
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
object fileHandle = handle;
// Disk errors are reported to the server as a zero-byte read.
count = diskAdapter.FileRead(fileHandle, buffer, 0, count, ref error);
if (error != 0)
count = 0;
}

}

protected void HandleResourceClose(object sender, object handle)
{
if ((!notifyOnOperations) && (component != null) && (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread))
{
Int64 connectionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ConnectionId;
if ((sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).CustomResponse)
{
component.FireResourceClose(connectionId);
return;
}

}

// Override handles report the close to the host and are then released here; all other handles
// belong to the disk adapter.
if ((notifyOnOperations) && (handle is oIj))
{
oIj resource = handle as oIj;
if (component != null)
{
notificationLock.WaitToWrite();
try
{
component.FireNotification("SAMLResourceClose", resource.k);
}
finally
{
notificationLock.Done();
}

}

object disposable = resource;
sbx220G.Hl.NK(ref disposable);
}
else
diskAdapter.FileClose(handle);
}

/// <summary>
/// Severity is 2 for fatal and 1 otherwise, and origin is 1 for remote and 0 for local. The host
/// reads both through od and oH while handling the error event.
/// </summary>
protected void HandleSSLError(object sender, int errorCode, bool fatal, bool remote)
{
if (fatal)
errorSeverity = 2;
else
errorSeverity = 1;
if (remote)
errorOrigin = 1;
else
errorOrigin = 0;
if (component != null)
component.FireError(errorCode, "");
}

/// <summary>
/// Both session creation and destruction are routed here. Stage 0 reports an established session
/// and stage 10 a closed one; other stages raise no event.
/// </summary>
protected void HandleSessionChanged(object sender, SBXMLSAMLCommon.TElSAMLSession session)
{
if (component == null)
return;
SBSAMLServiceProvider.TElSAMLSPSession spSession = session as SBSAMLServiceProvider.TElSAMLSPSession;
SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread = sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread;
if ((int) spSession.Stage == 0)
component.FireSessionEstablished(thread.ConnectionId, spSession.Session);
else
if ((int) spSession.Stage == 10)
component.FireSessionClosed(thread.ConnectionId);
}

/// <summary>
/// Runs on every metadata build. It adds organization, attribute-consuming-service and contact
/// elements, applies signature options, then hands the XML to the host, which may replace it. An
/// empty reply or XML that fails to load sets failed to true.
/// </summary>
protected void HandleMetadataPrepared(object sender, SBXMLSAMLMetadata.TElSAMLMetadata metadata, ref bool failed)
{
if (!(metadata.RootElement is SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement))
return;
SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement descriptor = metadata.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement;
// Organization is emitted only when the name is set; the display name and URL alone are ignored.
// All three share OrganizationLang.
if (((organizationName != null)?organizationName.Length:0) > 0)
{
descriptor.Organization = new SBXMLSAMLMetadata.TElSAMLOrganizationElement();
SBXMLSAMLMetadata.TElSAMLOrganizationNameElement nameElement = new SBXMLSAMLMetadata.TElSAMLOrganizationNameElement();
nameElement.Value = organizationName;
nameElement.Lang = organizationLang;
descriptor.Organization.OrganizationNames.Add(nameElement);
if (((organizationDisplayName != null)?organizationDisplayName.Length:0) > 0)
{
SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement displayNameElement = new SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement();
displayNameElement.Value = organizationDisplayName;
displayNameElement.Lang = organizationLang;
descriptor.Organization.OrganizationDisplayNames.Add(displayNameElement);
}

if (((organizationURL != null)?organizationURL.Length:0) > 0)
{
SBXMLSAMLMetadata.TElSAMLOrganizationURLElement urlElement = new SBXMLSAMLMetadata.TElSAMLOrganizationURLElement();
urlElement.Value = organizationURL;
urlElement.Lang = organizationLang;
descriptor.Organization.OrganizationURLs.Add(urlElement);
}

}

string[] entries;
int count;
int index;
int separatorPos;
string key;
string lowerKey;
string value;
if (((attributeConsumingService != null)?attributeConsumingService.Length:0) > 0 && descriptor.Descriptors.Count > 0)
{
SBXMLSAMLMetadata.TElSAMLAttributeConsumingServiceElement service = new SBXMLSAMLMetadata.TElSAMLAttributeConsumingServiceElement();
SBXMLSAMLMetadata.TElSAMLLocalizedNameType serviceName = new SBXMLSAMLMetadata.TElSAMLLocalizedNameType();
serviceName.ElementName = "ServiceName";
SBXMLSAMLMetadata.TElSAMLLocalizedNameType serviceDescription = new SBXMLSAMLMetadata.TElSAMLLocalizedNameType();
serviceDescription.ElementName = "ServiceDescription";
// Format is "key=value" pairs separated by ';', with keys matched case-insensitively, for example
// "name=Portal;desc=Files;lang=en;attr=mail|urn:fmt|E-mail". Unknown keys are ignored, and a later
// "name" or "desc" overwrites an earlier one.
entries = sbx220G.Hl.b(attributeConsumingService, ';', true);
// Count starts as the last index and becomes the length, so the do-while visits every entry; the
// guard skips an empty array.
count = ((entries != null)?entries.Length:0) - 1;
index = 0;
if (index <= count)
{
count++;
do
{
if (((entries[index])!=null?(entries[index]).Length:0) != 0)
{
separatorPos = sbx220G.Hl.z(entries[index], "=");
key = sbx220G.Hl.NC(sbx220G.Hl.h(entries[index], sbx220G.Hl.te(), separatorPos - sbx220G.Hl.to() - 1));
lowerKey = sbx220G.Hl.tC(key);
value = sbx220G.Hl.Uw(entries[index], separatorPos + 1);
if (SBStrUtils.__Global.StringEquals(lowerKey, "name"))
serviceName.Value = value;
else
if (SBStrUtils.__Global.StringEquals(lowerKey, "desc"))
serviceDescription.Value = value;
else
if (SBStrUtils.__Global.StringEquals(lowerKey, "lang"))
{
serviceName.Lang = value;
serviceDescription.Lang = value;
}
else
if (SBStrUtils.__Global.StringEquals(lowerKey, "attr"))
{
SBXMLSAMLMetadata.TElSAMLRequestedAttributeElement attribute = new SBXMLSAMLMetadata.TElSAMLRequestedAttributeElement();
// Name defaults to the whole value and is then narrowed to the part before the first '|'.
// NameFormat and FriendlyName are set only when present.
attribute.UseIsRequired = false;
attribute.Name = value;
string[] parts = sbx220G.Hl.b(value, '|', false);
if (((parts != null)?parts.Length:0) > 0)
attribute.Name = parts[0];
if (((parts != null)?parts.Length:0) > 1)
attribute.NameFormat = parts[1];
if (((parts != null)?parts.Length:0) > 2)
attribute.FriendlyName = parts[2];
service.RequestedAttributes.Add(attribute);
}

}

index++;
}
while (!(index==count));
}

if (((serviceName.Value != null)?serviceName.Value.Length:0) > 0)
service.ServiceNames.Add(serviceName);
if (((serviceDescription.Value != null)?serviceDescription.Value.Length:0) > 0)
service.ServiceDescriptions.Add(serviceDescription);
// The service gets index 0 and is attached only when the first descriptor is an SP SSO descriptor;
// otherwise it is dropped.
service.Index = 0;
if (descriptor.Descriptors[0] is SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement)
(descriptor.Descriptors[0] as SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement).AttributeConsumingServices.Add(service);
}

if (((contactPerson != null)?contactPerson.Length:0) > 0)
{
SBXMLSAMLMetadata.TElSAMLContactPersonElement contact = new SBXMLSAMLMetadata.TElSAMLContactPersonElement();
contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
// Same pair format, for example "type=technical;company=X;email=a;email=b". Email and telephone
// may repeat. An unrecognised type value keeps the previous type, which is Other by default.
entries = sbx220G.Hl.b(contactPerson, ';', true);
count = ((entries != null)?entries.Length:0) - 1;
index = 0;
if (index <= count)
{
count++;
do
{
if (((entries[index])!=null?(entries[index]).Length:0) != 0)
{
separatorPos = sbx220G.Hl.z(entries[index], "=");
key = sbx220G.Hl.NC(sbx220G.Hl.h(entries[index], sbx220G.Hl.te(), separatorPos - sbx220G.Hl.to() - 1));
lowerKey = sbx220G.Hl.tC(key);
value = sbx220G.Hl.Uw(entries[index], separatorPos + 1);
if (SBStrUtils.__Global.StringEquals(lowerKey, "type"))
{
value = sbx220G.Hl.NC(sbx220G.Hl.tC(value));
if (SBStrUtils.__Global.StringEquals(value, "technical"))
contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctTechnical;
else
if (SBStrUtils.__Global.StringEquals(value, "support"))
contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctSupport;
else
if (SBStrUtils.__Global.StringEquals(value, "administrative"))
contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctAdministrative;
else
if (SBStrUtils.__Global.StringEquals(value, "billing"))
contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctBilling;
else
if (SBStrUtils.__Global.StringEquals(value, "other"))
contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;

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
// Any other key becomes an extension element. A leading "extension." is cut off, and the text
// before the last '.' is used as the namespace.
if (SBStrUtils.__Global.StringStartsWith(lowerKey, "extension."))
key = sbx220G.Hl.Uw(key, sbx220G.Hl.te() + 10);
separatorPos = SBStrUtils.__Global.StringLastIndexOf(key, '.');
string tagNamespace;
string tagName;
if (separatorPos >= 0)
{
tagNamespace = SBStrUtils.__Global.StringSubstring(key, 0, separatorPos);
tagName = SBStrUtils.__Global.StringSubstring(key, separatorPos + 1);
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
contact.Extensions.Add(extension);
}

}

index++;
}
while (!(index==count));
}

descriptor.ContactPersons.Add(contact);
}

if (metadata.Handler is SBXMLSAMLCore.TElSAMLSignatureHandler)
{
// Empty method strings leave the handler's own defaults in place. The two placement flags are
// always applied.
if (((sigCanonicalizationMethod != null)?sigCanonicalizationMethod.Length:0) > 0)
(metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(sigCanonicalizationMethod);
(metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureAfterIssuer = sigAfterIssuer;
(metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureBeforeDescriptor = sigBeforeDescriptor;
if (((sigMethod != null)?sigMethod.Length:0) > 0)
(metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(sigMethod);
if (((sigDigestMethod != null)?sigDigestMethod.Length:0) > 0)
(metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(sigDigestMethod);
}

if (component != null)
{
System.IO.MemoryStream stream = new System.IO.MemoryStream();
Byte[] data;
object disposable;
try
{
metadata.SaveToStream(stream);
data = SBStreams.__Global.StreamReadAll(stream);
}
finally
{
disposable = stream;
sbx220G.Hl.NK(ref disposable);
stream = (System.IO.MemoryStream) disposable;
}

Int64 connectionId;
if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
else
connectionId = -1;
// Metadata is passed to the host as UTF-8 text and re-parsed from the host's reply, so any host
// edits replace the generated document.
string[] metadataRef = sbx220G.Hl.tN(SBStrUtils.__Global.UTF8ToStr(data));
component.FireMetadataRequest(connectionId, metadataRef);
data = SBStrUtils.__Global.StrToUTF8(sbx220G.Hl.tt(metadataRef));
if (((data != null)?data.Length:0) > 0)
{
stream = new System.IO.MemoryStream();
try
{
try
{
SBStreams.__Global.StreamWrite(stream, data);
SBStreams.__Global.SetStreamPosition(stream, 0);
metadata.LoadFromStream(stream);
failed = false;
}
catch (Exception)
{
failed = true;
}

}
finally
{
disposable = stream;
sbx220G.Hl.NK(ref disposable);
stream = (System.IO.MemoryStream) disposable;
}

}
else
failed = true;
}

}

protected void HandleChangeSessionStage(object sender, SBSAMLServiceProvider.TElSAMLSPSession session, SBSAMLServiceProvider.TSBSAMLSPStage stage)
{
if (component != null)
{
Int64 connectionId;
if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
else
connectionId = -1;
component.FireSessionStageChanged(connectionId, session.Session, olV.og(stage));
component.FireNotification("SAMLSessionStageChanged", "Session=" + session.Session + ";Stage=" + 
                olV.og(stage)
                );
}

}

protected void HandleResponderError(object sender, SBXMLSAMLProtocol.TElSAMLStatusElement status, ref int statusCode, ref string redirectLocation)
{
if (component != null)
component.FireNotification("SAMLResponderError", "Status=" + status.TextValue + ";StatusCode=" + sbx220G.Hl.tM(statusCode) + ";RedirectLocation=" + redirectLocation);
}

protected void HandleLogout(object sender, SBXMLSAMLCommon.TElSAMLSession session, SBHTTPSServer.TElHTTPServerResponseParams responseParams)
{
SBSAMLServiceProvider.TElSAMLSPSession spSession = session as SBSAMLServiceProvider.TElSAMLSPSession;
if (component != null)
component.FireNotification("SAMLSessionLogout", "Session=" + spSession.Session);
}

protected void HandleRequestPrepared(object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType request)
{
}

protected void HandleRequestReceived(object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType request, ref bool accept)
{
if ((notifyOnOperations) && (!(component == null)))
{
string xml;
if ((request != null) && (!(request.XMLElement == null)))
xml = request.XMLElement.OuterXML;
else
xml = "";
notificationLock.WaitToWrite();
try
{
// SAMLAction is reset to "auto" before asking the host. Anything other than "accept" or "reject"
// leaves the library's decision unchanged.
samlAction = "auto";
component.FireNotification("SAMLRequestReceived", xml);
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
if ((notifyOnOperations) && (!(component == null)))
{
string xml;
if ((response != null) && (!(response.XMLElement == null)))
xml = response.XMLElement.OuterXML;
else
xml = "";
notificationLock.WaitToWrite();
try
{
samlAction = "auto";
component.FireNotification("SAMLResponseReceived", xml);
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
if ((notifyOnOperations) && (!(component == null)))
component.FireNotification("SAMLResponsePrepared", response.TextValue);
}

/// <summary>
/// In notification mode only outgoing requests are reported, and they cannot be changed. Otherwise
/// both requests and responses go to the host, with kind 1 for a request and 2 for a response, and
/// the host may rewrite the XML.
/// </summary>
protected void HandleBindingXMLPrepared(object sender, bool isRequest, string info, ref string xml)
{
if (component != null)
if (notifyOnOperations)
{
if (isRequest)
component.FireNotification("SAMLRequestPrepared", xml);
}
else
{
Int64 connectionId;
if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
else
connectionId = -1;
int kind;
if (isRequest)
kind = 1;
else
kind = 2;
string[] xmlRef = sbx220G.Hl.tN(xml);
component.FireAssertionCreated(connectionId, kind, info, xmlRef);
xml = sbx220G.Hl.tt(xmlRef);
}

}

/// <summary>
/// Incoming XML is shown to the host and may be rewritten before parsing, but only outside
/// notification mode.
/// </summary>
protected void HandleBindingXMLReceived(object sender, bool isRequest, ref string xml)
{
if ((component != null) && (!notifyOnOperations))
{
Int64 connectionId;
if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
else
connectionId = -1;
int kind;
if (isRequest)
kind = 1;
else
kind = 2;
string[] xmlRef = sbx220G.Hl.tN(xml);
component.FireAssertionReceived(connectionId, kind, xmlRef);
xml = sbx220G.Hl.tt(xmlRef);
}

}

protected void HandleBeforeBindingUse(object sender, SBXMLSAMLBind.TElSAMLBinding binding, SBXMLSAMLCommon.TSBSAMLBindingMode mode)
{
}

protected void HandleResponseStatusCode(object sender, ref int statusCode, ref string statusText, ref bool handled)
{
}

/// <summary>
/// Pushes the owned certificate holders to the server. This is called before saving metadata and
/// before starting, so both use the latest assignments.
/// </summary>
protected void ApplyCertificates()
{
if (ownSigningCertificate != null)
server.SigningCertificate = ownSigningCertificate.w_;
if (ownEncryptionCertificate != null)
server.EncryptionCertificate = ownEncryptionCertificate.w_;
if (ownMetaSigningCertificate != null)
server.MetaSigningCertificate = ownMetaSigningCertificate.w_;
}

protected void AddIDPServices()
{
int binding = 0;
if (((idpSSO != null)?idpSSO.Length:0) > 0)
{
string location = ParseEndpoint(idpSSO, ref binding);
SBXMLSAMLMetadata.TElSAMLEndpoint endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
endpoint.Location = location;
endpoint.Binding = (short) binding;
server.AddIDPSingleSignOnService(endpoint);
}

if (((idpSLS != null)?idpSLS.Length:0) > 0)
{
string location = ParseEndpoint(idpSLS, ref binding);
SBXMLSAMLMetadata.TElSAMLEndpoint endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
endpoint.Location = location;
endpoint.Binding = (short) binding;
server.AddIDPSingleLogoutService(endpoint);
}

if (((idpARS != null)?idpARS.Length:0) > 0)
{
string location = ParseEndpoint(idpARS, ref binding);
SBXMLSAMLMetadata.TElSAMLEndpoint endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
endpoint.Location = location;
endpoint.Binding = (short) binding;
server.AddIDPArtifactResolutionService(endpoint);
}

if (((idpAQS != null)?idpAQS.Length:0) > 0)
{
string location = ParseEndpoint(idpAQS, ref binding);
SBXMLSAMLMetadata.TElSAMLEndpoint endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
endpoint.Location = location;
endpoint.Binding = (short) binding;
server.AddIDPAttributeQueryService(endpoint);

}
}
public bool T()
{
return server.Active;
}
public string m()
{
return diskAdapter.BasePath;
}
public void u(string value)
{
diskAdapter.BasePath = value;
}

public string L()
{
return server.Host;
}
public void q(string value)
{
server.Host = value;
}

public string x()
{
return server.URL;
}
public void m(string value)
{
server.URL = value;
}

/// <summary>
/// Joins resources with the eam separator (CRLF by default) and removes the trailing separator.
/// </summary>
public string W()
{
string result = "";
int last = server.ProtectedResources.Count - 1;
int index = 0;
if (index <= last)
{
last++;
do
{
result = result + server.ProtectedResources[index] + eam;
index++;
}
while (!(index==last));
}

int length = (result != null)?result.Length:0;
if (length == 0)
return result;
return SBStrUtils.__Global.StringRemove(result, length - ((eam != null)?eam.Length:0));
}
/// <summary>
/// When the separator is ";", commas are also accepted. The list is replaced as a whole, not
/// merged.
/// </summary>
public void F(string value)
{
string normalized;
string[] resources;
if (eam == ";")
{
normalized = SBStrUtils.__Global.StringReplace(value, ",", ";");
resources = SBStrUtils.__Global.StringSplit(normalized, ';', true);
}
else
resources = sbx220G.Hl.x(value, eam, true);
server.ProtectedResources.Clear();
int last = ((resources != null)?resources.Length:0) - 1;
int index = 0;
if (index <= last)
{
last++;
do
{
server.ProtectedResources.Add(resources[index]);
index++;
}
while (!(index==last));
}

}

public int R()
{
return server.Port;
}
public void v(int value)
{
server.Port = value;
}

public bool n()
{
return offlineMode;
}
public void D(bool value)
{
offlineMode = value;
}

public Zg z()
{
return trustedCertificates;
}
/// <summary>
/// The argument is copied into the owned collection, so the caller keeps its own object. Assigning
/// the current or owned collection does nothing. Null clears the owned copy and makes the getter
/// return null.
/// </summary>
public void W(Zg value)
{
if ((!(value == trustedCertificates)) && (!(value == ownTrustedCertificates)))
{
if (value != null)
{
ownTrustedCertificates.wC(value);
trustedCertificates = ownTrustedCertificates;
}
else
{
ownTrustedCertificates.Clear();
trustedCertificates = null;
}

}

}

public Zg oY()
{
return signingCertificates;
}
public void x(Zg value)
{
if ((!(value == signingCertificates)) && (!(value == ownSigningCertificates)))
{
if (value != null)
{
ownSigningCertificates.wC(value);
signingCertificates = ownSigningCertificates;
}
else
{
ownSigningCertificates.Clear();
signingCertificates = null;
}

}

}

public Zo oo()
{
return signingCertificate;
}
/// <summary>
/// The value is copied into the owned holder. Null invalidates the owned certificate instead of
/// dropping the holder, because ApplyCertificates always reads the owned holder.
/// </summary>
public void E(Zo value)
{
if (!(value == signingCertificate))
{
if (value != null)
{
ownSigningCertificate.wK((Zo) value);
signingCertificate = ownSigningCertificate;
}
else
{
if (ownSigningCertificate.w_ != null)
ownSigningCertificate.w_.Invalidate();
signingCertificate = null;
}

}

}

public Zo oj()
{
return encryptionCertificate;
}
public void Hp(Zo value)
{
if (!(value == encryptionCertificate))
{
if (value != null)
{
ownEncryptionCertificate.wK((Zo) value);
encryptionCertificate = ownEncryptionCertificate;
}
else
{
if (ownEncryptionCertificate.w_ != null)
ownEncryptionCertificate.w_.Invalidate();
encryptionCertificate = null;
}

}

}

public Zo oi()
{
return metaSigningCertificate;
}
public void HH(Zo value)
{
if (!(value == metaSigningCertificate))
{
if (value != null)
{
ownMetaSigningCertificate.wK((Zo) value);
metaSigningCertificate = ownMetaSigningCertificate;
}
else
{
if (ownMetaSigningCertificate.w_ != null)
ownMetaSigningCertificate.w_.Invalidate();
metaSigningCertificate = null;
}

}

}

public string ok()
{
return server.MetadataURL;
}
public void HK(string value)
{
server.MetadataURL = value;
}

public bool op()
{
return server.SignMetadata;
}
public void HA(bool value)
{
server.SignMetadata = value;
}

public string oB()
{
return server.AssertionConsumerService;
}
public void Hl(string value)
{
server.AssertionConsumerService = value;
}

public string oQ()
{
return server.SingleLogoutService;
}
public void HY(string value)
{
server.SingleLogoutService = value;
}

public string oT()
{
return server.ArtifactResolutionService;
}
public void Hn(string value)
{
server.ArtifactResolutionService = value;
}

public string oU()
{
return server.LogoutPage;
}
public void Hu(string value)
{
server.LogoutPage = value;
}

public string oV()
{
return server.Issuer;
}
public void Hq(string value)
{
server.Issuer = value;
}

public bool om()
{
return server.SignAuthnRequests;
}
public void Hr(bool value)
{
server.SignAuthnRequests = value;
}

public bool of()
{
return server.SignLogoutRequests;
}
public void Hi(bool value)
{
server.SignLogoutRequests = value;
}

public bool oL()
{
return server.SignArtifactResolveRequests;
}
public void Hm(bool value)
{
server.SignArtifactResolveRequests = value;
}

public string ox()
{
return server.RedirectOnLogoutPage;
}
public void HF(string value)
{
server.RedirectOnLogoutPage = value;
}

public int og()
{
return olV.q(server.SPToIDPBinding);
}
public void HB(int value)
{
server.SPToIDPBinding = olV.x(value);
}

public int oW()
{
return olV.q(server.PreferredIDPToSPBinding);
}
public void HC(int value)
{
server.PreferredIDPToSPBinding = olV.x(value);
}

public string oR()
{
return olV.R(server.SingleLogoutServiceBindings);
}
public void Hg(string value)
{
server.SingleLogoutServiceBindings = olV.c(value);
}

public string oA()
{
return olV.R(server.AssertionConsumerServiceBindings);
}
public void Hv(string value)
{
server.AssertionConsumerServiceBindings = olV.c(value);
}

public int od()
{
return errorOrigin;
}
public void Ht(int value)
{
errorOrigin = value;
}

public int oH()
{
return errorSeverity;
}
public void HD(int value)
{
errorSeverity = value;
}

public fP os()
{
return socketSettings;
}
public fT oC()
{
return tlsSettings;
}
public ZT oe()
{
return auxSettings;
}
public int on()
{
return clientAuth;
}
public void HW(int value)
{
clientAuth = value;
}

public string oz()
{
return sigCanonicalizationMethod;
}
public void Ho(string value)
{
sigCanonicalizationMethod = value;
}

public string jY()
{
return sigDigestMethod;
}
public void Hs(string value)
{
sigDigestMethod = value;
}

public string jo()
{
return sigMethod;
}
public void Hx(string value)
{
sigMethod = value;
}

/// <summary>
/// These named settings are also the channel through which notification handlers exchange data
/// (SAMLAction, SAMLResource*, SAMLBuffer, SAMLString). SAMLString is the UTF-8 view of the same
/// buffer.
/// </summary>
protected override string wo(string name)
{
string Result;
if (sbx220G.Hl.R(name, "SendBufferSize"))
Result = Ns().Np(server.SendBufferSize);
else
if (sbx220G.Hl.R(name, "ServerName"))
Result = Ns().Np(server.ServerName);
else
if (sbx220G.Hl.R(name, "MaxIssueInstantTimeDiff"))
Result = Ns().Np(server.MaxIssueInstantTimeDiff);
else
if (sbx220G.Hl.R(name, "PortRangeFrom"))
Result = Ns().Np(server.PortRangeFrom);
else
if (sbx220G.Hl.R(name, "PortRangeTo"))
Result = Ns().Np(server.PortRangeTo);
else
if (sbx220G.Hl.R(name, "BoundPort"))
Result = Ns().Np(server.BoundPort);
else
if (sbx220G.Hl.R(name, "SessionTTL"))
Result = Ns().Np(server.SessionTTL);
else
if (sbx220G.Hl.R(name, "SessionTimeout"))
Result = Ns().Np(server.SessionTimeout);
else
if (sbx220G.Hl.R(name, "HandshakeTimeout"))
Result = Ns().Np(server.HandshakeTimeout);
else
if (sbx220G.Hl.R(name, "TempPath"))
Result = Ns().Np(tempPath);
else
if (sbx220G.Hl.R(name, "DualStack"))
Result = Ns().Np(dualStack);
else
if (sbx220G.Hl.R(name, "OrganizationName"))
Result = Ns().Np(organizationName);
else
if (sbx220G.Hl.R(name, "OrganizationDisplayName"))
Result = Ns().Np(organizationDisplayName);
else
if (sbx220G.Hl.R(name, "OrganizationURL"))
Result = Ns().Np(organizationURL);
else
if (sbx220G.Hl.R(name, "OrganizationLang"))
Result = Ns().Np(organizationLang);
else
if (sbx220G.Hl.R(name, "UseZeroIndexForDefaultServices"))
Result = Ns().Np(server.UseZeroIndexForDefaultServices);
else
if (sbx220G.Hl.R(name, "ContactPerson"))
Result = Ns().Np(contactPerson);
else
if (sbx220G.Hl.R(name, "AttributeConsumingService"))
Result = Ns().Np(attributeConsumingService);
else
if (sbx220G.Hl.R(name, "SigCanonicalizationMethod"))
Result = Ns().Np(sigCanonicalizationMethod);
else
if (sbx220G.Hl.R(name, "SigAfterIssuer"))
Result = Ns().Np(sigAfterIssuer);
else
if (sbx220G.Hl.R(name, "SigBeforeDescriptor"))
Result = Ns().Np(sigBeforeDescriptor);
else
if (sbx220G.Hl.R(name, "SigMethod"))
Result = Ns().Np(sigMethod);
else
if (sbx220G.Hl.R(name, "SigDigestMethod"))
Result = Ns().Np(sigDigestMethod);
else
if (sbx220G.Hl.R(name, "WantAssertionsSigned"))
Result = Ns().Np(server.WantAssertionsSigned);
else
if (sbx220G.Hl.R(name, "SignatureAlgorithm"))
Result = Ns().Np(server.SignatureAlgorithm);
else
if (sbx220G.Hl.R(name, "IDPSSO"))
Result = Ns().Np(idpSSO);
else
if (sbx220G.Hl.R(name, "IDPSLS"))
Result = Ns().Np(idpSLS);
else
if (sbx220G.Hl.R(name, "IDPARS"))
Result = Ns().Np(idpARS);
else
if (sbx220G.Hl.R(name, "IDPAQS"))
Result = Ns().Np(idpAQS);
else
if (sbx220G.Hl.R(name, "SAMLAction"))
Result = Ns().Np(samlAction);
else
if (sbx220G.Hl.R(name, "SAMLResourceProtected"))
Result = Ns().Np(samlResourceProtected);
else
if (sbx220G.Hl.R(name, "SAMLResourceSpecial"))
Result = Ns().Np(samlResourceSpecial);
else
if (sbx220G.Hl.R(name, "SAMLBuffer"))
Result = Ns().Np(sbx220G.Hl.R(samlBuffer, 0, (samlBuffer != null)?samlBuffer.Length:0));
else
if (sbx220G.Hl.R(name, "SAMLString"))
Result = Ns().Np(SBStrUtils.__Global.UTF8ToStr(samlBuffer));
else
if (sbx220G.Hl.R(name, "NotifyOnOperations"))
Result = Ns().Np(notifyOnOperations);
else
Result = base.wo(name);
return Result;
}

/// <summary>
/// BoundPort can be read but not set here.
/// </summary>
protected override void l(string name, string value)
{
if (sbx220G.Hl.R(name, "SendBufferSize"))
server.SendBufferSize = Ns().L(value);
else
if (sbx220G.Hl.R(name, "ServerName"))
server.ServerName = Ns().k(value);
else
if (sbx220G.Hl.R(name, "MaxIssueInstantTimeDiff"))
server.MaxIssueInstantTimeDiff = Ns().L(value);
else
if (sbx220G.Hl.R(name, "PortRangeFrom"))
server.PortRangeFrom = Ns().L(value);
else
if (sbx220G.Hl.R(name, "PortRangeTo"))
server.PortRangeTo = Ns().L(value);
else
if (sbx220G.Hl.R(name, "SessionTTL"))
server.SessionTTL = Ns().L(value);
else
if (sbx220G.Hl.R(name, "SessionTimeout"))
server.SessionTimeout = Ns().L(value);
else
if (sbx220G.Hl.R(name, "HandshakeTimeout"))
server.HandshakeTimeout = Ns().L(value);
else
if (sbx220G.Hl.R(name, "TempPath"))
tempPath = Ns().k(value);
else
if (sbx220G.Hl.R(name, "DualStack"))
dualStack = Ns().F(value);
else
if (sbx220G.Hl.R(name, "OrganizationName"))
organizationName = Ns().k(value);
else
if (sbx220G.Hl.R(name, "OrganizationDisplayName"))
organizationDisplayName = Ns().k(value);
else
if (sbx220G.Hl.R(name, "OrganizationURL"))
organizationURL = Ns().k(value);
else
if (sbx220G.Hl.R(name, "OrganizationLang"))
organizationLang = Ns().k(value);
else
if (sbx220G.Hl.R(name, "UseZeroIndexForDefaultServices"))
server.UseZeroIndexForDefaultServices = Ns().F(value);
else
if (sbx220G.Hl.R(name, "ContactPerson"))
contactPerson = Ns().k(value);
else
if (sbx220G.Hl.R(name, "AttributeConsumingService"))
attributeConsumingService = Ns().k(value);
else
if (sbx220G.Hl.R(name, "SigCanonicalizationMethod"))
sigCanonicalizationMethod = Ns().k(value);
else
if (sbx220G.Hl.R(name, "SigAfterIssuer"))
sigAfterIssuer = Ns().F(value);
else
if (sbx220G.Hl.R(name, "SigBeforeDescriptor"))
sigBeforeDescriptor = Ns().F(value);
else
if (sbx220G.Hl.R(name, "SigMethod"))
sigMethod = Ns().k(value);
else
if (sbx220G.Hl.R(name, "SigDigestMethod"))
sigDigestMethod = Ns().k(value);
else
if (sbx220G.Hl.R(name, "WantAssertionsSigned"))
server.WantAssertionsSigned = Ns().F(value);
else
if (sbx220G.Hl.R(name, "SignatureAlgorithm"))
server.SignatureAlgorithm = Ns().k(value);
else
if (sbx220G.Hl.R(name, "IDPSSO"))
idpSSO = Ns().k(value);
else
if (sbx220G.Hl.R(name, "IDPSLS"))
idpSLS = Ns().k(value);
else
if (sbx220G.Hl.R(name, "IDPARS"))
idpARS = Ns().k(value);
else
if (sbx220G.Hl.R(name, "IDPAQS"))
idpAQS = Ns().k(value);
else
if (sbx220G.Hl.R(name, "SAMLAction"))
samlAction = Ns().k(value);
else
if (sbx220G.Hl.R(name, "SAMLResourceProtected"))
samlResourceProtected = Ns().F(value);
else
if (sbx220G.Hl.R(name, "SAMLResourceSpecial"))
samlResourceSpecial = Ns().F(value);
else
if (sbx220G.Hl.R(name, "SAMLBuffer"))
samlBuffer = sbx220G.Hl.tJ(Ns().k(value));
else
if (sbx220G.Hl.R(name, "SAMLString"))
samlBuffer = SBStrUtils.__Global.StrToUTF8(Ns().k(value));
else
if (sbx220G.Hl.R(name, "NotifyOnOperations"))
notifyOnOperations = Ns().F(value);
else
base.l(name, value);
}


/// <summary>
/// SAML core is initialised before any SAML object is created. The owner becomes the event target
/// only if it is an oIY; otherwise no events are fired.
/// </summary>
public oIT(object owner, object options):
            base(owner, options)
{
if (owner is oIY)
component = (oIY) owner;
SBXMLSAMLCore.__Global.Initialize();
offlineMode = false;
tempPath = "";
dualStack = false;
errorSeverity = 1;
sessionManager = new SBXMLSAMLCommon.TElMemorySessionManager();
oneTimeUseCache = new SBSAMLServiceProvider.TElSAMLMemoryOneTimeUseCache();
diskAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
clientBuffers = new wj();
ownTrustedCertificates = new Zg();
trustedCertificates = ownTrustedCertificates;
trustedCertStorage = new SBCustomCertStorage.TElMemoryCertStorage();
ownSigningCertificates = new Zg();
signingCertificates = ownSigningCertificates;
signingCertStorage = new SBCustomCertStorage.TElMemoryCertStorage();
server = new SBSAMLServiceProvider.TElSimpleSAMLSPServer();
server.SessionManager = sessionManager;
server.AssertionsOneTimeUseCache = oneTimeUseCache;
ownSigningCertificate = new Zo();
signingCertificate = ownSigningCertificate;
ownMetaSigningCertificate = new Zo();
metaSigningCertificate = ownMetaSigningCertificate;
ownEncryptionCertificate = new Zo();
encryptionCertificate = ownEncryptionCertificate;
server.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(HandleAccept);
server.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(HandleConnect);
server.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(HandleDisconnect);
server.OnResourceRequested += new SBXMLSAMLCommon.TSBSAMLResourceRequestedEvent(HandleResourceRequested);
server.OnResourceOpen += new SBXMLSAMLCommon.TSBSAMLResourceOpenEvent(HandleResourceOpen);
server.OnResourceRead += new SBXMLSAMLCommon.TSBSAMLResourceReadEvent(HandleResourceRead);
server.OnResourceClose += new SBXMLSAMLCommon.TSBSAMLResourceCloseEvent(HandleResourceClose);
server.OnSSLError += new SBUtils.TSBErrorEvent(HandleSSLError);
server.OnSessionCreate += new SBXMLSAMLCommon.TSBSAMLSessionEvent(HandleSessionChanged);
server.OnSessionDestroy += new SBXMLSAMLCommon.TSBSAMLSessionEvent(HandleSessionChanged);
server.OnMetadataPrepared += new SBXMLSAMLCommon.TSBSAMLMetadataPreparedEvent(HandleMetadataPrepared);
server.OnChangeSessionStage += new SBSAMLServiceProvider.TSBSAMLChangeSPSessionStageEvent(HandleChangeSessionStage);
server.OnResponderError += new SBXMLSAMLCommon.TSBSAMLResponderErrorEvent(HandleResponderError);
server.OnLogout += new SBXMLSAMLCommon.TSBSAMLLogoutEvent(HandleLogout);
server.OnRequestPrepared += new SBXMLSAMLCommon.TSBSAMLRequestPreparedEvent(HandleRequestPrepared);
server.OnRequestReceived += new SBXMLSAMLCommon.TSBSAMLRequestReceivedEvent(HandleRequestReceived);
server.OnResponseReceived += new SBXMLSAMLCommon.TSBSAMLResponseReceivedEvent(HandleResponseReceived);
server.OnResponsePrepared += new SBXMLSAMLCommon.TSBSAMLResponsePreparedEvent(HandleResponsePrepared);
server.OnBindingXMLPrepared += new SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent(HandleBindingXMLPrepared);
server.OnBindingXMLReceived += new SBXMLSAMLBind.TSBSAMLBindingXMLReceivedEvent(HandleBindingXMLReceived);
server.OnBeforeBindingUse += new SBXMLSAMLCommon.TSBSAMLBeforeBindingUseEvent(HandleBeforeBindingUse);
server.OnResponseStatusCode += new SBXMLSAMLCommon.TSBSAMLResponseStatusCodeEvent(HandleResponseStatusCode);
socketSettings = new fP();
tlsSettings = new fk();
auxSettings = new ZT();
sigCanonicalizationMethod = "";
sigAfterIssuer = true;
sigBeforeDescriptor = false;
sigMethod = "";
sigDigestMethod = "";
notificationLock = new SBSharedResource.TElSharedResource();
notifyOnOperations = false;
idpSSO = "";
idpSLS = "";
idpARS = "";
idpAQS = "";
samlAction = "";
samlResourceProtected = false;
samlResourceSpecial = false;
samlBuffer = sbx220G.Hl.tC();
eam = "\r\n";
ZY.v().a();
}

/// <summary>
/// The server is released first, ahead of the session manager, caches, storages and the lock that
/// its handlers use.
/// </summary>
public override void NV()
{
object obj = server;
sbx220G.Hl.NK(ref obj);
server = (SBSAMLServiceProvider.TElSimpleSAMLSPServer) obj;
obj = sessionManager;
sbx220G.Hl.NK(ref obj);
sessionManager = (SBXMLSAMLCommon.TElCustomSessionManager) obj;
obj = oneTimeUseCache;
sbx220G.Hl.NK(ref obj);
oneTimeUseCache = (SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache) obj;
obj = trustedCertStorage;
sbx220G.Hl.NK(ref obj);
trustedCertStorage = (SBCustomCertStorage.TElMemoryCertStorage) obj;
obj = ownTrustedCertificates;
sbx220G.Hl.NK(ref obj);
ownTrustedCertificates = (Zg) obj;
obj = signingCertStorage;
sbx220G.Hl.NK(ref obj);
signingCertStorage = (SBCustomCertStorage.TElMemoryCertStorage) obj;
obj = ownSigningCertificates;
sbx220G.Hl.NK(ref obj);
ownSigningCertificates = (Zg) obj;
obj = ownSigningCertificate;
sbx220G.Hl.NK(ref obj);
ownSigningCertificate = (Zo) obj;
obj = ownEncryptionCertificate;
sbx220G.Hl.NK(ref obj);
ownEncryptionCertificate = (Zo) obj;
obj = ownMetaSigningCertificate;
sbx220G.Hl.NK(ref obj);
ownMetaSigningCertificate = (Zo) obj;
obj = diskAdapter;
sbx220G.Hl.NK(ref obj);
diskAdapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter) obj;
obj = clientBuffers;
sbx220G.Hl.NK(ref obj);
clientBuffers = (wj) obj;
obj = socketSettings;
sbx220G.Hl.NK(ref obj);
socketSettings = (fP) obj;
obj = tlsSettings;
sbx220G.Hl.NK(ref obj);
tlsSettings = (fk) obj;
obj = auxSettings;
sbx220G.Hl.NK(ref obj);
auxSettings = (ZT) obj;
obj = notificationLock;
sbx220G.Hl.NK(ref obj);
notificationLock = (SBSharedResource.TElSharedResource) obj;
base.NV();
}

public void HE(string fileName)
{
try
{
ApplyCertificates();
server.SaveMetadata(fileName);
}
catch (Exception ex)
{
wq.O(ex, "Failed to save the SAMP SP metadata to a file");
}

}

public void HJ(string fileName)
{
try
{
server.LoadIDPMetadata(fileName);
}
catch (Exception ex)
{
wq.O(ex, "Failed to load the SAMP IdP metadata from a file");
}

}

public void HZ(System.IO.Stream stream)
{
try
{
ApplyCertificates();
server.SaveMetadata(stream);
}
catch (Exception ex)
{
wq.O(ex, "Failed to save the SAMP SP metadata to a file");
}

}

public void Kp(System.IO.Stream stream)
{
try
{
server.LoadIDPMetadata(stream);
}
catch (Exception ex)
{
wq.O(ex, "Failed to load the SAMP IdP metadata from a file");
}

}

public string KH(string name)
{
string Result;
if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true))
Result = contactPerson;
else
if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true))
Result = organizationName;
else
if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true))
Result = organizationDisplayName;
else
if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true))
Result = organizationURL;
else
if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true))
Result = organizationLang;
else
Result = "";
return Result;
}

public void n(string name, string value)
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
organizationURL = value;
else
if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true))
organizationLang = value;

}

public Byte[] KK(Byte[] request)
{
byte[] response = null;
server.ProcessGenericRequest(request, ref response);
return sbx220G.Hl.tH(response);
}
/// <summary>
/// The buffer is keyed by connection id and is consumed by the next custom-response read.
/// </summary>
[fS("GetClientBuffer")]
public Byte[] KA(Int64 connectionId)
{
return clientBuffers.n(connectionId, "");
}

[fS("SetClientBuffer")]
public void F(Int64 connectionId, Byte[] data)
{
clientBuffers.I(connectionId, "", data);
}

/// <summary>
/// Starts the service provider. Preconditions: BasePath must be non-empty and the server must not
/// already be active; either failure raises before anything is changed.
/// </summary>
public void jj()
{
if (((diskAdapter.BasePath != null)?diskAdapter.BasePath.Length:0) == 0)
sbx220G.Hl.x(30408707, "Base directory property is not set");
if (server.Active)
sbx220G.Hl.x(1048579, "The server is already in active state");
// Cached metadata is dropped under the session manager lock so that sessions see metadata rebuilt
// from the current settings.
sessionManager.Lock();
try
{
sessionManager.ResetCachedMetadata();
}
finally
{
sessionManager.Unlock();
}

tlsSettings.k(server);
server.UseIPv6 = socketSettings.Bo();
server.SocketSettings.DualStack = dualStack;
// Certificates are copied into the server's storage only when the owned collection has entries.
// With an empty collection the server keeps whatever CertStorage it already had.
if (((ownTrustedCertificates != null) && (ownTrustedCertificates.n() > 0)))
{
oco.K(ownTrustedCertificates, trustedCertStorage, true);
server.CertStorage = trustedCertStorage;
}

if (((ownSigningCertificates != null) && (ownSigningCertificates.n() > 0)))
{
oco.K(ownSigningCertificates, signingCertStorage, true);
server.SigningCertStorage = signingCertStorage;
}

ApplyCertificates();
// Endpoints are built from the IDPSSO/IDPSLS/IDPARS/IDPAQS strings at start time, so changes to
// those settings take effect on the next start.
AddIDPServices();
n(0, "SAMLSPServer.BeforeDiskAdapterUse.DiskAdapter", diskAdapter);
// With no explicit protected resources, every file under the base directory is protected. Only
// entries with FileType 1 are added. Paths are normalised to forward slashes with a leading "/",
// so "sub\a.txt" becomes "/sub/a.txt".
if (server.ProtectedResources.Count == 0)
{
SBCustomFSAdapter.TElVFSEntryInformationList entries;
int error = diskAdapter.EnumDirectoryEntries("/", "*.*", true, out entries);
if (error != 0)
sbx220G.Hl.x(error, "Failed to list the base directory");
int last = entries.Count - 1;
int index = 0;
if (index <= last)
{
last++;
do
{
SBCustomFSAdapter.TElVFSEntryInformation entry = entries[index];
if ((int) entry.FileType == 1)
{
string path = SBStrUtils.__Global.StringReplace(entry.FullName, "\\", "/");
if (!SBStrUtils.__Global.StringStartsWith(path, "/"))
path = "/" + path;
server.ProtectedResources.Add(path);
}

index++;
}
while (!(index==last));
}

}

// 0 disables client certificates, 1 requests one, and any other value requires one.
if (clientAuth == 0)
server.ClientAuthentication = false;
else
{
server.ClientAuthentication = true;
if (clientAuth == 1)
server.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
else
server.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
}

n(0, "SAMLSPServer.BeforeStartServer.SAMLSPServer", server);
// In offline mode everything is configured but the listener is never activated. Requests can still
// be fed through KK.
if (!(offlineMode))
{
try
{
server.Active = true;
}
catch (Exception ex)
{
wq.O(ex, "Failed to start the server");
}

}

}

/// <summary>
/// Stops the listener. The cert storages are cleared in the finally block, even if stopping fails,
/// because jj refills them on each start.
/// </summary>
public void ji()
{
try
{
if (server.Active)
{
try
{
server.Active = false;
}
catch (Exception ex)
{
wq.O(ex, "Failed to stop the server");
}

}

}
finally
{
trustedCertStorage.Clear();
signingCertStorage.Clear();
}

}

public override Hx.OL Ns()
{
return oIT.PP.Instance;
}

/// <summary>
/// Input is "bindingName|location". Binding starts at 8 and stays 8 when there is no bar or the
/// name is not recognised; in either case the whole value is used as the location. The location is
/// replaced only after the binding name parses.
/// </summary>
private string ParseEndpoint(string value, ref int binding)
{
binding = 8;
string location = value;
int separator = SBStrUtils.__Global.StringIndexOf(value, '|');
if (separator >= 0)
{
string bindingName = SBStrUtils.__Global.StringSubstring(value, 0, separator);
string rest = SBStrUtils.__Global.StringSubstring(value, separator + 1);
try
{
binding = olV.I(bindingName);
location = rest;
}
catch (Exception)
{
}

}

return location;
}

}
}
