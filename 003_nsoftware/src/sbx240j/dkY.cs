/*
 * Wraps a KMIP client for a host component. Each public operation starts a request with
 * InitRequest and queues one or more KMIP operations on the client. SendRequest then encodes the
 * request with the format chosen by encoding, sends it over a TLS or HTTP transport picked from
 * the base URL scheme, and hands the decoded response back to the client. Completion handlers
 * subscribed in Reset write their results into shared fields (identifiers, objects, resultData,
 * correlationValue, objectState, readAttributeValue, signatureValidationResult) and record
 * failures in lastError, which the public operation reads after the send. Mode flags such as
 * getObjectMode, collectingObjectInfo, readingAttribute and rawRequest must be set before the
 * send, because they decide what the handlers do with a response.
 */
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using ww;
using bi;
using dvP;
using qP;
using gI;
namespace sbx240J
{
[aY("KMIPClient", 4866, "")]
public class dkY : ddw
{
/// <summary>
/// Set only when the constructor's host is a dwz; every forwarding callback below checks it for
/// null before firing.
/// </summary>
protected dwz owner;
/// <summary>
/// Rebuilt by Reset with all completion handlers subscribed, so a client created anywhere else
/// would deliver no results.
/// </summary>
protected SBKMIPClient.TElKMIPClient client;
/// <summary>
/// Created fresh for each PerformRequest from the URL scheme and passed through ap.fQ when that
/// call ends; LL inspects it during the TLS exchange.
/// </summary>
protected SBKMIPTransports.TElKMIPTransport transport;
/// <summary>
/// Cached by GetEncoder and replaced only when its runtime class no longer matches the encoding
/// field.
/// </summary>
protected SBKMIPMessageEncoding.TElKMIPEncoder encoder;
protected string baseUrl;
protected string userName;
protected string password;
/// <summary>
/// 0 selects TTLV, 1 XML and 2 JSON in GetEncoder; the setter H rejects values outside 0..2, and
/// kmip/kmips URLs accept only 0.
/// </summary>
protected int encoding;
/// <summary>
/// Holds the exact bytes last handed to the transport; it is shown to the owner before sending.
/// </summary>
protected byte[] requestBytes;
/// <summary>
/// Raw bytes of the last response, filled by HandleResponse and returned unchanged by the
/// custom-request operation.
/// </summary>
protected byte[] responseBytes;
/// <summary>
/// One of the three possible input sources that the sign, verify, encrypt and decrypt operations
/// count; it counts as present only when its length is above zero.
/// </summary>
protected byte[] inputBytes;
protected byte[] dataBytes;
protected byte[] outputBytes;
protected string inputFile;
protected string dataFile;
protected string outputFile;
protected System.IO.Stream inputStream;
protected System.IO.Stream dataStream;
protected System.IO.Stream outputStream;
protected dYm certificate;
protected pd key;
/// <summary>
/// When true, HandleResponse stores the bytes but skips decoding and dispatch; only the
/// custom-request operation sets it, and it clears it in a finally block.
/// </summary>
protected bool rawRequest;
/// <summary>
/// Chooses what HandleGetObjectCompleted does: 0 appends an info record to objects, 1 loads a
/// certificate, 4 loads a key; any other value ignores the returned object.
/// </summary>
protected int getObjectMode;
/// <summary>
/// An empty value is how every caller detects success. PerformRequest resets it before each send,
/// and handlers or the transport code fill it on failure.
/// </summary>
protected string lastError;
/// <summary>
/// Filled by the create, key-pair, certify and register handlers; the key-pair handler stores the
/// private id at index 0 and the public id at index 1.
/// </summary>
protected string[] identifiers;
/// <summary>
/// The encrypt and decrypt handlers append to it, so chunked runs accumulate output; it is cleared
/// before each operation.
/// </summary>
protected byte[] resultData;
/// <summary>
/// Copied from each response and sent back with the next chunk, which links the chunks of one
/// streamed operation.
/// </summary>
protected byte[] correlationValue;
/// <summary>
/// Reset to 1 before each verify; the verify handler then sets 0, 2 or 4.
/// </summary>
protected int signatureValidationResult;
/// <summary>
/// Shared result list: Locate appends ids, GetObject mode 0 appends info records, and the attribute
/// pass of List fills in the details of each entry.
/// </summary>
protected dwa objects;
/// <summary>
/// Filled by the plain branch of HandleGetAttributesCompleted; Remove and Deactivate read it,
/// together with hasDeactivationDate, to choose between adding and modifying the deactivation date.
/// </summary>
protected int objectState;
protected bool hasDeactivationDate;
/// <summary>
/// These two flags route HandleGetAttributesCompleted to the listing branch or the single-attribute
/// branch; when both are false it falls back to state tracking.
/// </summary>
protected bool collectingObjectInfo;
protected bool readingAttribute;
protected string readAttributeValue;
/// <summary>
/// Passed to every InitRequest; the defaults are 1 and 3 and can be changed by name through u.
/// </summary>
protected int majorProtocolVersion;
protected int minorProtocolVersion;
/// <summary>
/// A value above zero splits sign, encrypt and decrypt input into chunks of this many bytes; zero
/// sends the whole input in one request.
/// </summary>
protected int blockSize;
protected string tempPath;
/// <summary>
/// These four flags are mirrored as the bits 2, 4, 8 and 16 of the Tc/n bitmask and are applied to
/// the HTTP transport client only.
/// </summary>
protected bool useDigestAuth;
protected bool useNTLMAuth;
protected bool useKerberosAuth;
protected bool useOAuth2;
/// <summary>
/// Set by the encrypt handler from a non-empty IV in the response; it is cleared at the start of
/// each encrypt.
/// </summary>
protected string lastIV;
/// <summary>
/// Returns the component to its defaults and builds a new client. The handlers must be
/// re-subscribed here because all results arrive through them.
/// </summary>
private void Reset()
{
// The previous client goes through ap.fQ before it is replaced, so a repeated Reset leaves the old
// instance with no further use.
if ((object)client!=null)
{
object obj;
obj=client;
ap.fQ(ref obj);
client=(SBKMIPClient.TElKMIPClient)obj;
}
client=new SBKMIPClient.TElKMIPClient();
client.OnMessageFailed+=new SBKMIPClient.TSBKMIPMessageFailedEvent(HandleMessageFailed);
client.OnCreateObjectCompleted+=new SBKMIPClient.TSBKMIPCreateObjectCompletedEvent(HandleCreateObjectCompleted);
client.OnCreateKeyPairCompleted+=new SBKMIPClient.TSBKMIPCreateKeyPairCompletedEvent(HandleCreateKeyPairCompleted);
client.OnCertifyCompleted+=new SBKMIPClient.TSBKMIPCertifyCompletedEvent(HandleCertifyCompleted);
client.OnRegisterObjectCompleted+=new SBKMIPClient.TSBKMIPRegisterObjectCompletedEvent(HandleRegisterObjectCompleted);
client.OnLocateCompleted+=new SBKMIPClient.TSBKMIPLocateCompletedEvent(HandleLocateCompleted);
client.OnGetObjectCompleted+=new SBKMIPClient.TSBKMIPGetObjectCompletedEvent(HandleGetObjectCompleted);
client.OnGetAttributesCompleted+=new SBKMIPClient.TSBKMIPGetAttributesCompletedEvent(HandleGetAttributesCompleted);
client.OnAddAttributeCompleted+=new SBKMIPClient.TSBKMIPAddAttributeCompletedEvent(HandleAddAttributeCompleted);
client.OnModifyAttributeCompleted+=new SBKMIPClient.TSBKMIPModifyAttributeCompletedEvent(HandleModifyAttributeCompleted);
client.OnDeleteAttributeCompleted+=new SBKMIPClient.TSBKMIPDeleteAttributeCompletedEvent(HandleDeleteAttributeCompleted);
client.OnEncryptCompleted+=new SBKMIPClient.TSBKMIPEncryptCompletedEvent(HandleEncryptCompleted);
client.OnDecryptCompleted+=new SBKMIPClient.TSBKMIPDecryptCompletedEvent(HandleDecryptCompleted);
client.OnSignCompleted+=new SBKMIPClient.TSBKMIPSignCompletedEvent(HandleSignCompleted);
client.OnSignatureVerifyCompleted+=new SBKMIPClient.TSBKMIPSignatureVerifyCompletedEvent(HandleSignatureVerifyCompleted);
client.OnDestroyObjectCompleted+=new SBKMIPClient.TSBKMIPDestroyObjectCompletedEvent(HandleDestroyObjectCompleted);
ewx.p();
ewy.z();
ewz.SG();
exg.D();
// Clears earlier results; Y(null) and A(null) then release the pinned certificate and key through
// their setters, which avoids an extra copy.
objects.Clear();
Y(null);
A(null);
identifiers=ap.fa(identifiers,0);
// With this default scheme PerformRequest picks the TLS transport, which matches the TTLV default
// set just below (encoding 0).
baseUrl="kmip://localhost:5696";
encoding=0;
userName="anonymous";
password="";
inputBytes=ap.CK();
dataBytes=ap.CK();
outputBytes=ap.CK();
inputFile="";
dataFile="";
outputFile="";
inputStream=null;
dataStream=null;
outputStream=null;
rawRequest=false;
lastError="";
getObjectMode=0;
responseBytes=ap.CK();
resultData=SBUtils.__Global.EmptyArray();
correlationValue=SBUtils.__Global.EmptyArray();
// This is the same starting value that Verify writes before each verification.
signatureValidationResult=1;
collectingObjectInfo=false;
readingAttribute=false;
majorProtocolVersion=1;
minorProtocolVersion=3;
blockSize=0;
tempPath="";
useDigestAuth=false;
useNTLMAuth=false;
useKerberosAuth=false;
useOAuth2=false;
lastIV="";
}
/// <summary>
/// Returns an encoder for the current encoding: 1 gives XML, 2 gives JSON, and any other value
/// gives TTLV. For example, if the encoding changes from 0 to 2, the cached TTLV encoder fails the
/// JSON type test, goes through ap.fQ, and a JSON encoder replaces it. BuildRequest, HandleResponse
/// and the HTTP content type all call this method, so the request, the response parsing and the
/// declared media type always use the same format.
/// </summary>
protected SBKMIPMessageEncoding.TElKMIPEncoder 
GetEncoder()
{
if (encoding==1)
{
object obj;
if (!((object)encoder is SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder))
{
if ((object)encoder!=null)
{
obj=encoder;
ap.fQ(ref obj);
encoder=(SBKMIPMessageEncoding.TElKMIPEncoder)obj;
}
encoder=new SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder();
}
}
else
if (encoding==2)
{
if (!((object)encoder is SBKMIPMessageJSONEncoding.TElKMIPJSONEncoder))
{
if ((object)encoder!=null)
{
object obj;
obj=encoder;
ap.fQ(ref obj);
encoder=(SBKMIPMessageEncoding.TElKMIPEncoder)obj;
}
encoder=new SBKMIPMessageJSONEncoding.TElKMIPJSONEncoder();
}
}
else
{
if (!((object)encoder is SBKMIPMessageEncoding.TElKMIPTTLVEncoder))
{
if ((object)encoder!=null)
{
object obj;
obj=encoder;
ap.fQ(ref obj);
encoder=(SBKMIPMessageEncoding.TElKMIPEncoder)obj;
}
encoder=new SBKMIPMessageEncoding.TElKMIPTTLVEncoder();
}
}
return encoder;
}
/// <summary>
/// Starts a new request batch with the configured protocol version and attaches a username/password
/// credential. Each operation calls this before it queues anything, so no state from a previous
/// batch reaches the next request. The credential goes through ap.fQ in a finally block once
/// AddAuthentication has been called.
/// </summary>
protected void 
InitRequest()
{
client.InitRequest(majorProtocolVersion,minorProtocolVersion,false,false,2,false);
SBKMIPCommon.TElKMIPPasswordCredential credential=null;
try
{
credential=new SBKMIPCommon.TElKMIPPasswordCredential(userName,password);
client.AddAuthentication(credential);
}
finally {
object obj;
obj=credential;
ap.fQ(ref obj);
credential=(SBKMIPCommon.TElKMIPPasswordCredential)obj;
}
}
/// <summary>
/// CompleteRequest moves the queued operations into a request message, the message is saved into a
/// node, and the node is encoded. The return value is computed before the outer finally runs, so
/// the node is still intact while it is encoded.
/// </summary>
protected byte[] 
BuildRequest()
{
SBKMIPEncodingCommon.TElKMIPNode node=null;
node=new SBKMIPEncodingCommon.TElKMIPNode();
try
{
SBKMIPMessage.TElKMIPRequestMessage request;
request=new SBKMIPMessage.TElKMIPRequestMessage();
try
{
client.CompleteRequest(ref request);
request.SaveToNode(node);
}
finally {
object obj;
obj=request;
ap.fQ(ref obj);
request=(SBKMIPMessage.TElKMIPRequestMessage)obj;
}
return GetEncoder().Encode(node);
}
finally {
object obj;
obj=node;
ap.fQ(ref obj);
node=(SBKMIPEncodingCommon.TElKMIPNode)obj;
}
}
/// <summary>
/// Sends one encoded request and lets HandleResponse process the reply. Transport failures and
/// non-200 statuses are written to lastError and the method returns, so callers must check
/// lastError instead of relying on exceptions.
/// </summary>
protected void 
PerformRequest(byte[] data)
{
string scheme=null;
string urlUser=null;
string urlPassword=null;
string urlHost=null;
string urlPath=null;
string urlAnchor=null;
string urlQuery=null;
ushort urlPort=0;
System.IO.MemoryStream requestStream=null;
int statusCode;
// The base URL and user name are checked, and the error calls made, before any state changes; the
// user name check matters because InitRequest always builds a password credential.
if (ap.fb(baseUrl))
ap.LS(1048578,"No base URL provided");
if (ap.fb(userName))
ap.LS(1048578,"The user name is empty");
// The bytes are stored and shown to the owner before sending, so the host sees them even if the
// transport fails.
requestBytes=data;
if (owner!=null)
owner.FireRequest(requestBytes);
// lastError is cleared only after validation, so the request-level checks above do not wipe the
// error of a previous call.
lastError="";
responseBytes=ap.CK();
// Of the parsed URL parts, only the scheme is used; the transport receives the full baseUrl.
SBStrUtils.__Global.ParseURL(baseUrl,true,ref scheme,ref urlUser,ref urlPassword,ref urlHost,ref urlPort,ref urlPath,ref urlAnchor,ref urlQuery,"");
// The kmip and kmips schemes share the TLS transport, and only the TTLV encoding is accepted for
// them.
if (SBStrUtils.__Global.StringEquals(scheme,"kmip")||SBStrUtils.__Global.StringEquals(scheme,"kmips"))
{
if (encoding!=0)
ap.LS(1048577,"The chosen transport type only supports TTLV encoding");
transport=new SBKMIPTransports.TElKMIPTLSTransport();
}
else
if (SBStrUtils.__Global.StringEquals(scheme,"http")||SBStrUtils.__Global.StringEquals(scheme,"https"))
transport=new SBKMIPTransports.TElKMIPHTTPTransport();
else
ap.LS(1048577,"Unsupported location");
try
{
transport.BaseURL=baseUrl;
transport.OnGetResponse+=new SBKMIPTransports.TSBKMIPGetResponseEvent(HandleResponse);
if ((object)transport is SBKMIPTransports.TElKMIPTLSTransport)
{
// On the TLS transport, kmips turns the TLS layer on and plain kmip turns it off.
if (SBStrUtils.__Global.StringEquals(scheme,"kmips"))
(transport as SBKMIPTransports.TElKMIPTLSTransport).Client.Enabled=true;
else
(transport as SBKMIPTransports.TElKMIPTLSTransport).Client.Enabled=false;
c((SBSimpleSSL.TElCustomSimpleSSLClient)(transport as SBKMIPTransports.TElKMIPTLSTransport).Client);
ddk.Y((SBSimpleSSL.TElCustomSimpleSSLClient)(transport as SBKMIPTransports.TElKMIPTLSTransport).Client,ewy,ewx,ewz);
}
else
if ((object)transport is SBKMIPTransports.TElKMIPHTTPTransport)
{
// The HTTP transport gets the authentication flags, and its content type comes from GetEncoder, so
// an XML or JSON body is labelled to match.
A((transport as SBKMIPTransports.TElKMIPHTTPTransport).Client);
pL.N((transport as SBKMIPTransports.TElKMIPHTTPTransport).Client,ewy,ewx,ewz);
(transport as SBKMIPTransports.TElKMIPHTTPTransport).Client.UseDigestAuth=useDigestAuth;
(transport as SBKMIPTransports.TElKMIPHTTPTransport).Client.UseNTLMAuth=useNTLMAuth;
(transport as SBKMIPTransports.TElKMIPHTTPTransport).Client.UseKerberosAuth=useKerberosAuth;
(transport as SBKMIPTransports.TElKMIPHTTPTransport).Client.UseOAuth2=useOAuth2;
(transport as SBKMIPTransports.TElKMIPHTTPTransport).Client.SSLEnabled=!(ewz.f==1);
(transport as SBKMIPTransports.TElKMIPHTTPTransport).Client.RequestParameters.ContentType=SBKMIPUtils.TElKMIPUtils.GetEncoderContentType(GetEncoder());
}
// transport.PerformRequest returns the HTTP-style status; the response body arrives through the
// OnGetResponse subscription made above.
requestStream=new System.IO.MemoryStream();
try
{
SBStreams.__Global.StreamWrite(requestStream,requestBytes);
statusCode=transport.PerformRequest(requestStream);
if (statusCode!=200)
{
// Example: a status of 500 with reason text R gives "Invalid request message (StatusCode: 500):
// R".
lastError="Invalid request message (StatusCode: "+ap.CV(statusCode)+"): "+transport.ReasonPhrase;
return;
}
}
catch (System.Exception ex){
lastError=ex.Message;
return;
}
finally {
object obj;
obj=requestStream;
ap.fQ(ref obj);
requestStream=(System.IO.MemoryStream)obj;
}
}
finally {
object obj;
obj=transport;
ap.fQ(ref obj);
transport=(SBKMIPTransports.TElKMIPTransport)obj;
}
}
/// <summary>
/// Builds the queued batch and sends it; callers must have called InitRequest and queued their
/// operations first.
/// </summary>
protected void 
SendRequest()
{
PerformRequest(BuildRequest());
}
/// <summary>
/// Uses the server's result message text; when ap.fb(message) holds, it falls back to the text of
/// the numeric ResultReason produced by ap.CV.
/// </summary>
protected string 
GetResultMessage(SBKMIPOperations.TElKMIPResponseBatchItem item)
{
string message;
message=item.ResultMessage;
if (ap.fb(message))
message=ap.CV(item.ResultReason);
return message;
}
/// <summary>
/// Registers the private part (only when includePrivateKey is set and keyMaterial.SecretKey holds),
/// then the public part with a link to the private id, then sends a third request that links the
/// private key to the public key and optionally activates both. Each register step reads its id
/// from identifiers[0], which the register handler sets. The result is privateId + erv + publicId;
/// either side may be empty, for example erv + "18" when only the public part was registered.
/// </summary>
protected string 
RegisterKeyMaterial(SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial,string group,bool includePrivateKey,bool activate)
{
string privateKeyId="";
string publicKeyId="";
SBKMIPCommon.TElKMIPObject kmipObject=null;
SBKMIPAttributes.TElKMIPTemplateAttribute template=null;
if (includePrivateKey&&keyMaterial.SecretKey)
{
kmipObject=SBKMIPUtils.TElKMIPUtils.SetPrivateKey(keyMaterial,0);
try
{
InitRequest();
template=new SBKMIPAttributes.TElKMIPTemplateAttribute();
try
{
template.AddCryptographicUsageMask(911);
if (!SBStrUtils.__Global.StringIsEmpty(group))
template.AddObjectGroup(group,0);
// The private part is registered with a different object type code than the public part at 375.
client.RegisterObject(4,kmipObject,template,null);
SendRequest();
}
finally {
object obj;
obj=template;
ap.fQ(ref obj);
template=(SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
}
}
finally {
object obj;
obj=kmipObject;
ap.fQ(ref obj);
kmipObject=(SBKMIPCommon.TElKMIPObject)obj;
}
if (ap.fb(lastError))
privateKeyId=identifiers[0];
else
ap.LS(20971521,lastError);
}
if (keyMaterial.PublicKey)
{
kmipObject=SBKMIPUtils.TElKMIPUtils.SetPublicKey(keyMaterial,0);
try
{
InitRequest();
template=new SBKMIPAttributes.TElKMIPTemplateAttribute();
try
{
template.AddCryptographicUsageMask(911);
if (!SBStrUtils.__Global.StringIsEmpty(group))
template.AddObjectGroup(group,0);
// The link to the private key is added only when a private id exists, so public-only material is
// registered without a link.
if (!ap.fb(privateKeyId))
template.AddLink(259,privateKeyId,0);
client.RegisterObject(3,kmipObject,template,null);
SendRequest();
}
finally {
object obj;
obj=template;
ap.fQ(ref obj);
template=(SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
}
}
finally {
object obj;
obj=kmipObject;
ap.fQ(ref obj);
kmipObject=(SBKMIPCommon.TElKMIPObject)obj;
}
if (ap.fb(lastError))
publicKeyId=identifiers[0];
else
{
// When the public registration fails, the private key already stored on the server is removed
// before the error call, so a half-registered pair is not left behind.
if (!ap.fb(privateKeyId))
cc(privateKeyId);
ap.LS(20971521,lastError);
}
}
// The cross-link and activation request is sent only when both ids exist.
if (!ap.fb(privateKeyId)&&!ap.fb(publicKeyId))
{
InitRequest();
if (activate)
{
client.ActivateObject(privateKeyId,null);
client.ActivateObject(publicKeyId,null);
}
client.AddAttribute(new SBKMIPAttributes.TElKMIPLinkAttribute(258,publicKeyId,0),privateKeyId,null);
SendRequest();
}
return privateKeyId+erv+publicKeyId;
}
/// <summary>
/// Builds a dwE record for a returned object. The runtime class of the object decides info.i_, a
/// distinct power of two for each kind (1, 2, 4, 8, 16, 32, 64, 128). For keys, S receives the
/// cryptographic length and q receives an algorithm name from dkm. Symmetric keys pass info.AW() to
/// dkm.r, while asymmetric, split and PGP keys use dkm.o.
/// </summary>
protected dwE 
CreateObjectInfo(string id,SBKMIPCommon.TElKMIPObject kmipObject)
{
dwE info;
info=new dwE(id);
if ((object)kmipObject is SBKMIPCommon.TElKMIPCertificateObject)
info.i_=1;
else
if ((object)kmipObject is SBKMIPCommon.TElKMIPSymmetricKeyObject)
{
info.i_=2;
info.S((kmipObject as SBKMIPCommon.TElKMIPSymmetricKeyObject).KeyBlock.CryptographicLength,0,"");
info.q(dkm.r((kmipObject as SBKMIPCommon.TElKMIPSymmetricKeyObject).KeyBlock.CryptographicAlgorithm,info.AW()));
}
else
if ((object)kmipObject is SBKMIPCommon.TElKMIPPrivateKeyObject)
{
info.i_=8;
info.S((kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.CryptographicLength,0,"");
info.q(dkm.o((kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.CryptographicAlgorithm));
}
else
if ((object)kmipObject is SBKMIPCommon.TElKMIPPublicKeyObject)
{
info.i_=4;
info.S((kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.CryptographicLength,0,"");
info.q(dkm.o((kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.CryptographicAlgorithm));
}
else
if ((object)kmipObject is SBKMIPCommon.TElKMIPSplitKeyObject)
{
info.i_=16;
info.S((kmipObject as SBKMIPCommon.TElKMIPSplitKeyObject).KeyBlock.CryptographicLength,0,"");
info.q(dkm.o((kmipObject as SBKMIPCommon.TElKMIPSplitKeyObject).KeyBlock.CryptographicAlgorithm));
}
else
if ((object)kmipObject is SBKMIPCommon.TElKMIPSecretDataObject)
{
info.i_=64;
// Secret data gets the name "Password" for type 1 and "Seed" for type 2; any other type leaves q
// uncalled.
if ((kmipObject as SBKMIPCommon.TElKMIPSecretDataObject).SecretDataType==1)
info.q("Password");
else
if ((kmipObject as SBKMIPCommon.TElKMIPSecretDataObject).SecretDataType==2)
info.q("Seed");
}
else
if ((object)kmipObject is SBKMIPCommon.TElKMIPOpaqueObject)
info.i_=128;
else
if ((object)kmipObject is SBKMIPCommon.TElKMIPPGPKeyObject)
{
info.i_=32;
info.S((kmipObject as SBKMIPCommon.TElKMIPPGPKeyObject).KeyBlock.CryptographicLength,0,"");
info.q(dkm.o((kmipObject as SBKMIPCommon.TElKMIPPGPKeyObject).KeyBlock.CryptographicAlgorithm));
}
else
{
// For an unrecognised class the record goes through ap.fQ and lastError is set; the null check
// below then decides whether the object bytes are still attached.
object obj=info;
ap.fQ(ref obj);
info=(dwE)obj;
lastError="Unknown object type";
}
if (info!=null)
info.dx(SBKMIPUtils.TElKMIPUtils.GetObjectBytes(kmipObject));
return info;
}
/// <summary>
/// Called by the transport with the response body. The bytes are stored and shown to the owner
/// first, so raw mode still returns them. Otherwise the body is decoded with the same encoder as
/// the request, loaded into a response message and passed to client.ProcessResponse, which leads to
/// the completion handlers. A decode or load exception becomes lastError instead of propagating to
/// the transport.
/// </summary>
protected void 
HandleResponse(object sender,System.IO.Stream stream)
{
responseBytes=SBStreams.__Global.StreamReadAll(stream);
if (owner!=null)
owner.FireResponse(responseBytes);
if (!rawRequest)
{
SBKMIPMessage.TElKMIPResponseMessage response;
SBKMIPEncodingCommon.TElKMIPNode node;
response=new SBKMIPMessage.TElKMIPResponseMessage();
node=new SBKMIPEncodingCommon.TElKMIPNode();
try
{
GetEncoder().Decode(responseBytes,node);
response.LoadFromNode(node,true);
client.ProcessResponse(response);
}
catch (System.Exception ex){
lastError=ex.Message;
}
finally {
object obj;
obj=response;
ap.fQ(ref obj);
response=(SBKMIPMessage.TElKMIPResponseMessage)obj;
obj=node;
ap.fQ(ref obj);
node=(SBKMIPEncodingCommon.TElKMIPNode)obj;
}
}
}
protected void 
HandleMessageFailed(object sender,SBKMIPOperations.TElKMIPMessageFailedResponse response)
{
// A failure that covers the whole message only sets lastError; no result field changes.
lastError=GetResultMessage(response);
}
protected void 
HandleCreateObjectCompleted(object sender,SBKMIPOperations.TElKMIPCreateResponse response)
{
// ResultStatus 0 is the only status treated as success in every handler; any other status copies
// the result message into lastError.
if (response.ResultStatus==0)
{
identifiers=ap.fa(identifiers,1);
identifiers[0]=response.UniqueIdentifier;
}
else
lastError=GetResultMessage(response);
}
protected void 
HandleCreateKeyPairCompleted(object sender,SBKMIPOperations.TElKMIPCreateKeyPairResponse response)
{
if (response.ResultStatus==0)
{
// GenerateKey and RegisterKeyMaterial depend on this order: the private id at index 0 and the
// public id at index 1.
identifiers=ap.fa(identifiers,2);
identifiers[0]=response.PrivateKeyUniqueIdentifier;
identifiers[1]=response.PublicKeyUniqueIdentifier;
}
else
lastError=GetResultMessage(response);
}
protected void 
HandleCertifyCompleted(object sender,SBKMIPOperations.TElKMIPCertifyResponse response)
{
if (response.ResultStatus==0)
{
identifiers=ap.fa(identifiers,1);
identifiers[0]=response.UniqueIdentifier;
}
else
lastError=GetResultMessage(response);
}
protected void 
HandleRegisterObjectCompleted(object sender,SBKMIPOperations.TElKMIPRegisterResponse response)
{
if (response.ResultStatus==0)
{
identifiers=ap.fa(identifiers,1);
identifiers[0]=response.UniqueIdentifier;
}
else
lastError=GetResultMessage(response);
}
/// <summary>
/// Appends one dwE per returned identifier without clearing objects first, so List can run several
/// Locate requests and collect all their ids. The loop turns last into an exclusive end, so a count
/// of zero skips the loop.
/// </summary>
protected void 
HandleLocateCompleted(object sender,SBKMIPOperations.TElKMIPLocateResponse response)
{
if (response.ResultStatus==0)
{
int last;
int index;
last=response.UniqueIdentifiersCount-1;
index=0;
if (index<=last)
{
last++;
do
{
dwE info;
info=new dwE(response[index]);
objects.fX(info);
index++;
}
while(index!=last);
}
}
else
lastError=GetResultMessage(response);
}
/// <summary>
/// Has three modes. collectingObjectInfo fills the matching entry in objects; readingAttribute
/// keeps the first attribute as a string; otherwise only the state and whether a deactivation date
/// exists are recorded. objectState and hasDeactivationDate are reset on every successful response,
/// so a response with no State attribute leaves objectState at 0.
/// </summary>
protected void 
HandleGetAttributesCompleted(object sender,SBKMIPOperations.TElKMIPGetAttributesResponse response)
{
if (response.ResultStatus==0)
{
objectState=0;
hasDeactivationDate=false;
int algorithm=0;
if (collectingObjectInfo)
{
dwE info;
// The entry is found by the response's identifier, so responses from a batch of several
// GetAttributes calls can arrive in any order; an unknown id is skipped.
info=objects.x(response.UniqueIdentifier);
if (info!=null)
{
int keyLength=0;
int certificateLength=0;
string activationDate="";
int last;
int index;
last=response.Attributes.Count-1;
index=0;
if (index<=last)
{
last++;
do
{
SBKMIPAttributes.TElKMIPAttribute attribute;
attribute=response.Attributes[index];
// Algorithm, lengths and activation date are only collected in this loop and applied after it,
// because the algorithm name depends on the object type, which may come later in the list.
if ((object)attribute is SBKMIPAttributes.TElKMIPObjectTypeAttribute)
info.i_=dkm.m((attribute as SBKMIPAttributes.TElKMIPObjectTypeAttribute).Value);
else
if ((object)response.Attributes[index] is SBKMIPAttributes.TElKMIPObjectGroupAttribute)
info.c((attribute as SBKMIPAttributes.TElKMIPObjectGroupAttribute).Value);
else
if ((object)attribute is SBKMIPAttributes.TElKMIPNameAttribute)
info.o((attribute as SBKMIPAttributes.TElKMIPNameAttribute).NameValue);
else
if ((object)attribute is SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute)
algorithm=(attribute as SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute).Value;
else
if ((object)attribute is SBKMIPAttributes.TElKMIPCryptographicLengthAttribute)
keyLength=(attribute as SBKMIPAttributes.TElKMIPCryptographicLengthAttribute).Value;
else
if ((object)attribute is SBKMIPAttributes.TElKMIPCertificateLengthAttribute)
certificateLength=(attribute as SBKMIPAttributes.TElKMIPCertificateLengthAttribute).Value;
else
if ((object)attribute is SBKMIPAttributes.TElKMIPX509CertificateSubjectAttribute)
{
// The subject is stored as DER bytes and turned into a DN string. A parse failure is ignored, so
// one bad subject does not fail the whole listing; a null buffer is loaded with length 0.
try
{
SBRDN.TElRelativeDistinguishedName rdn;
rdn=new SBRDN.TElRelativeDistinguishedName();
try
{
byte[] subjectName;
int subjectLength;
subjectName=(attribute as SBKMIPAttributes.TElKMIPX509CertificateSubjectAttribute).SubjectDistinguishedName;
if (subjectName!=null)
subjectLength=((System.Array)subjectName).Length;
else
{
subjectLength=0;
}
rdn.LoadFromBuffer(subjectName,0,subjectLength,false);
info.z(rdn.SaveToDNString());
}
finally {
object obj;
obj=rdn;
ap.fQ(ref obj);
rdn=(SBRDN.TElRelativeDistinguishedName)obj;
}
}
catch (System.Exception){
}
}
else
if (((object)attribute is SBKMIPAttributes.TElKMIPDigestAttribute)&&(attribute as SBKMIPAttributes.TElKMIPDigestAttribute).KeyFormatType==5)
info.dY((attribute as SBKMIPAttributes.TElKMIPDigestAttribute).DigestValue);
else
if ((object)attribute is SBKMIPAttributes.TElKMIPCryptographicUsageMaskAttribute)
info.dd((attribute as SBKMIPAttributes.TElKMIPCryptographicUsageMaskAttribute).Value);
else
if ((object)attribute is SBKMIPAttributes.TElKMIPActivationDateAttribute)
activationDate=ap.fN((attribute as SBKMIPAttributes.TElKMIPActivationDateAttribute).Value);
index++;
}while(index!=last);
}
// Example: an object whose i_ is 2 gets its name from dkm.r(algorithm, info.AW()); types 1, 4 and
// 8 use dkm.o(algorithm); any other type gets "Unknown".
info.S(keyLength,certificateLength,activationDate);
switch(info.i_){
case 1:
case 4:
case 8:
info.q(dkm.o(algorithm));
break;
case 2:
info.q(dkm.r(algorithm,info.AW()));
break;
default:
info.q("Unknown");
break;
}
}
}
else
if (readingAttribute)
{
// Only the first returned attribute is kept. An empty list leaves readAttributeValue as set by the
// caller (""), which SetAttribute treats as absent.
if (response.Attributes.Count>0)
readAttributeValue=dkm.Hx(response.Attributes[0]);
}
else
{
int last;
int index;
last=response.Attributes.Count-1;
index=0;
if (index<=last)
{
last++;
do
{
SBKMIPAttributes.TElKMIPAttribute attribute;
attribute=response.Attributes[index];
if ((object)attribute is SBKMIPAttributes.TElKMIPStateAttribute)
objectState=(attribute as SBKMIPAttributes.TElKMIPStateAttribute).Value;
else
if ((object)attribute is SBKMIPAttributes.TElKMIPDeactivationDateAttribute)
hasDeactivationDate=true;
index++;
}while(index!=last);
}
}
}
else
lastError=GetResultMessage(response);
}
protected void 
HandleAddAttributeCompleted(object sender,SBKMIPOperations.TElKMIPAddAttributeResponse response)
{
if (response.ResultStatus!=0)
lastError=GetResultMessage(response);
}
protected void 
HandleModifyAttributeCompleted(object sender,SBKMIPOperations.TElKMIPModifyAttributeResponse response)
{
if (response.ResultStatus!=0)
lastError=GetResultMessage(response);
}
protected void 
HandleDeleteAttributeCompleted(object sender,SBKMIPOperations.TElKMIPDeleteAttributeResponse response)
{
if (response.ResultStatus!=0)
lastError=GetResultMessage(response);
}
/// <summary>
/// Acts on the returned object according to getObjectMode, which the caller sets before sending.
/// Mode 1 accepts only certificates, mode 4 accepts only symmetric, private or public keys, and any
/// other object type gives a fixed lastError message. A conversion exception in either mode becomes
/// lastError.
/// </summary>
protected void 
HandleGetObjectCompleted(object sender,SBKMIPOperations.TElKMIPGetResponse response)
{
if (response.ResultStatus==0)
{
if (getObjectMode==0)
{
dwE info;
info=CreateObjectInfo(response.UniqueIdentifier,response.ReturnedObject);
if (info!=null)
objects.fX(info);
}
else
if (getObjectMode==1)
{
if ((object)response.ReturnedObject is SBKMIPCommon.TElKMIPCertificateObject)
{
try
{
SBX509.TElX509Certificate x509;
x509=SBKMIPUtils.TElKMIPUtils.GetCertificate(response.ReturnedObject as SBKMIPCommon.TElKMIPCertificateObject);
try
{
// The certificate is created on demand because Read first calls Y(null), which leaves the field
// null.
if (certificate==null)
certificate=new dYm();
certificate.k(x509);
}
finally {
object obj;
obj=x509;
ap.fQ(ref obj);
x509=(SBX509.TElX509Certificate)obj;
}
}
catch (System.Exception ex)
{
lastError=ex.Message;
}
}
else
lastError="Object with the specified unique identifier is not certificate";
}
else
if (getObjectMode==4)
{
if ((object)response.ReturnedObject is SBKMIPCommon.TElKMIPSymmetricKeyObject)
{
try
{
SBSymmetricCrypto.TElSymmetricKeyMaterial symmetricKey;
symmetricKey=SBKMIPUtils.TElKMIPUtils.GetSymmetricKey(response.ReturnedObject as SBKMIPCommon.TElKMIPSymmetricKeyObject);
try
{
if (key==null)
key=new pd();
key.fL(symmetricKey);
}
finally {
object obj;
obj=symmetricKey;
ap.fQ(ref obj);
symmetricKey=(SBSymmetricCrypto.TElSymmetricKeyMaterial)obj;
}
}
catch (System.Exception ex)
{
lastError=ex.Message;
}
}
else
{
if ((object)response.ReturnedObject is SBKMIPCommon.TElKMIPPrivateKeyObject)
{
try
{
SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial;
keyMaterial=SBKMIPUtils.TElKMIPUtils.GetPrivateKey(response.ReturnedObject as SBKMIPCommon.TElKMIPPrivateKeyObject);
try
{
if (key==null)
key=new pd();
key.fL(keyMaterial);
}
finally {
object obj;
obj=keyMaterial;
ap.fQ(ref obj);
keyMaterial=(SBPublicKeyCrypto.TElPublicKeyMaterial)obj;
}
}
catch (System.Exception ex)
{
lastError=ex.Message;
}
}
else
if ((object)response.ReturnedObject is SBKMIPCommon.TElKMIPPublicKeyObject)
{
try
{
SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial;
keyMaterial=SBKMIPUtils.TElKMIPUtils.GetPublicKey(response.ReturnedObject as SBKMIPCommon.TElKMIPPublicKeyObject);
try
{
if (key==null)
key=new pd();
key.fL(keyMaterial);
}
finally {
object obj;
obj=keyMaterial;
ap.fQ(ref obj);
keyMaterial=(SBPublicKeyCrypto.TElPublicKeyMaterial)obj;
}
}
catch (System.Exception ex)
{
lastError=ex.Message;
}
}
else
lastError="Object with the specified unique identifier is not key";
}
}
}
else
lastError=GetResultMessage(response);
}
protected void 
HandleDestroyObjectCompleted(object sender,SBKMIPOperations.TElKMIPDestroyResponse response)
{
if (response.ResultStatus!=0)
lastError=GetResultMessage(response);
}
/// <summary>
/// Appends each chunk's output to resultData and keeps the latest correlation value for the next
/// chunk. The IV is converted with ap.u only when the response carries one, so a later chunk
/// without an IV keeps the earlier value.
/// </summary>
protected void 
HandleEncryptCompleted(object sender,SBKMIPOperations.TElKMIPEncryptResponse response)
{
if (response.ResultStatus==0)
{
byte[] iv;
int ivLength;
correlationValue=SBBufferUtils.__Global.CloneArray(response.CorrelationValue);
iv=response.IVCounterNonce;
if (iv!=null)
ivLength=((System.Array)iv).Length;
else
{
ivLength=0;
}
if (ivLength>0)
lastIV=ap.u(iv,0,ivLength);
resultData=SBBufferUtils.__Global.SBConcatArrays(resultData,response.Data);
}
else
lastError=GetResultMessage(response);
}
protected void 
HandleDecryptCompleted(object sender,SBKMIPOperations.TElKMIPDecryptResponse response)
{
if (response.ResultStatus==0)
{
correlationValue=SBBufferUtils.__Global.CloneArray(response.CorrelationValue);
resultData=SBBufferUtils.__Global.SBConcatArrays(resultData,response.Data);
}
else
lastError=GetResultMessage(response);
}
protected void 
HandleSignCompleted(object sender,SBKMIPOperations.TElKMIPSignResponse response)
{
// Replaces resultData instead of appending, so after a chunked run it holds what the last response
// carried.
if (response.ResultStatus==0)
{
correlationValue=SBBufferUtils.__Global.CloneArray(response.CorrelationValue);
resultData=SBBufferUtils.__Global.CloneArray(response.SignatureData);
}
else
lastError=GetResultMessage(response);
}
/// <summary>
/// Maps ValidityIndicator 1 to 0 and 2 to 2, and every other value to 4; a failed operation also
/// gives 4, together with lastError.
/// </summary>
protected void 
HandleSignatureVerifyCompleted(object sender,SBKMIPOperations.TElKMIPSignatureVerifyResponse response)
{
if (response.ResultStatus==0)
switch(response.ValidityIndicator){
case 1:
signatureValidationResult=0;
break;
case 2:
signatureValidationResult=2;
break;
default:
signatureValidationResult=4;
break;
}
else
{
lastError=GetResultMessage(response);
signatureValidationResult=4;
}
}
/// <summary>
/// The overrides from here to Z forward TLS and signing callbacks to the owner unchanged; each does
/// nothing when there is no owner.
/// </summary>
protected override void 
O(string ar,string @as,string ba,string bb,string[] bo)
{
if (owner!=null)
owner.FireExternalSign(ar,@as,ba,bb,bo);
}
/// <summary>
/// Acts only for the HTTP transport with disposition 1. It reads the server's PSK identity hint,
/// stores it with exf.da, and when an owner exists it raises a notification and a TLSPSK event with
/// that hint. An empty hint does nothing.
/// </summary>
protected override void 
LL(object sender,SBSSLCommon.TSBSSLExtensionDisposition disposition)
{
if ((object)transport is SBKMIPTransports.TElKMIPHTTPTransport&&(int)disposition==1)
{
string identityHint="";
identityHint=((transport as SBKMIPTransports.TElKMIPHTTPTransport).Client.PeerExtensions as SBSSLCommon.TElServerSSLExtensions).PSKIdentityHint;
if (!ap.fb(identityHint))
{
exf.da(identityHint);
if (owner!=null)
{
owner.FireNotification("TLSExtensions.PreSharedIdentityHint",identityHint);
owner.FireTLSPSK(((ddw.Xt)(object)fS()).fu(sender),identityHint);
}
}
}
}
protected override void 
La(string eventId,string eventParam)
{
if (owner!=null)
owner.FireNotification(eventId,eventParam);
}
protected override void 
N(string ar,string @as,bool[] ba)
{
if (owner!=null)
owner.FireTLSCertValidate(ar,@as,ba);
}
protected override void 
K(string ar,string @as)
{
if (owner!=null)
owner.FireTLSCertNeeded(ar,@as);
}
protected override void 
W(string ar,string @as)
{
if (owner!=null)
owner.FireTLSPSK(ar,@as);
}
protected override void 
R(string ar,bool[] @as)
{
if (owner!=null)
owner.FireTLSHandshake(ar,@as);
}
protected override void 
M(string ar,string @as,string ba,byte[] bb,bool[] bo)
{
if (owner!=null)
owner.FireTLSEstablished(ar,@as,ba,bb,bo);
}
protected override void 
LS(string ar)
{
if (owner!=null)
owner.FireTLSShutdown(ar);
}
protected override void 
Z(string ar,string @as)
{
// The two arguments are joined with ";" into a single notification parameter.
if (owner!=null)
owner.FireNotification("TLSExtensions.CertificateStatus",ar+";"+@as);
}
public string 
J()
{
return baseUrl;
}
public void 
p(string value)
{
baseUrl=value;
}
public string 
l()
{
return userName;
}
public void 
B(string value)
{
userName=value;
}
public string 
D()
{
return password;
}
public void 
o(string value)
{
password=value;
}
public int 
p()
{
return encoding;
}
/// <summary>
/// Accepts only 0, 1 and 2; any other value goes to the error call and leaves encoding unchanged.
/// </summary>
public void 
H(int value)
{
if (value>=0&&value<=2)
encoding=value;
else
ap.LS(1048580,"Unsupported KMIP encoding");
}
public byte[] 
o()
{
return inputBytes;
}
public void 
G(byte[] value)
{
inputBytes=ap.CS(value);
}
public byte[] 
q()
{
return dataBytes;
}
public void 
e(byte[] value)
{
dataBytes=ap.CS(value);
}
public byte[] 
r()
{
return outputBytes;
}
public string 
v()
{
return inputFile;
}
public void 
t(string value)
{
inputFile=value;
}
public string 
i()
{
return dataFile;
}
public void 
J(string value)
{
dataFile=value;
}
public string 
Tg()
{
return outputFile;
}
public void 
i(string value)
{
outputFile=value;
}
public System.IO.Stream 
TT()
{
return inputStream;
}
public void 
l(System.IO.Stream value)
{
inputStream=value;
}
public System.IO.Stream 
Te()
{
return dataStream;
}
public void 
U(System.IO.Stream value)
{
dataStream=value;
}
public System.IO.Stream 
TM()
{
return outputStream;
}
public void 
r(System.IO.Stream value)
{
outputStream=value;
}
public dYm 
TF()
{
return certificate;
}
/// <summary>
/// Does nothing when the same instance is passed again. Otherwise the old certificate goes through
/// ap.fQ and is set to null, and a non-null value is loaded with LQ into a new dYm, so the field
/// never refers to the caller's instance.
/// </summary>
public void 
Y(dYm value)
{
if ((object)value!=(object)certificate)
{
if (certificate!=null)
{
try
{
object obj;
obj=certificate;
ap.fQ(ref obj);
certificate=(dYm)obj;
}
finally {
certificate=null;
}
}
if (value!=null)
{
certificate=new dYm();
certificate.LQ((ai)value);
}
}
}
public pd 
TB()
{
return key;
}
/// <summary>
/// Works like Y but for the pinned key: a new pd is created and loaded with LQ, and passing null
/// only releases the current key.
/// </summary>
public void 
A(pd value)
{
if ((object)value!=(object)key)
{
if (key!=null)
{
try
{
object obj;
obj=key;
ap.fQ(ref obj);
key=(pd)obj;
}
finally {
key=null;
}
}
if (value!=null)
{
key=new pd();
key.LQ((ai)value);
}
}
}
public dwa 
Ta()
{
return objects;
}
public int 
TU()
{
return signatureValidationResult;
}
/// <summary>
/// Bit 1 is always set; digest adds 2, NTLM 4, Kerberos 8 and OAuth2 16. Example: digest plus NTLM
/// gives 1|2|4 = 7.
/// </summary>
public int 
Tc()
{
int authTypes;
authTypes=1;
if (useDigestAuth)
authTypes|=2;
if (useNTLMAuth)
authTypes|=4;
if (useKerberosAuth)
authTypes|=8;
if (useOAuth2)
authTypes|=16;
return authTypes;
}
/// <summary>
/// Bit 1 is ignored and each other flag follows its own bit, so n(7) turns on digest and NTLM and
/// turns off Kerberos and OAuth2.
/// </summary>
public void 
n(int value)
{
useDigestAuth=(value&2)==2;
useNTLMAuth=(value&4)==4;
useKerberosAuth=(value&8)==8;
useOAuth2=(value&16)==16;
}
public string 
TJ()
{
return lastIV;
}
/// <summary>
/// Looks up the four settings this class adds by name and defers every other name to the base
/// class; u is the matching setter.
/// </summary>
protected override string 
Lj(string name)
{
if (ap.LK(name,"MajorProtocolVersion"))
return fS().fI((long)majorProtocolVersion);
else
if (ap.LK(name,"MinorProtocolVersion"))
return fS().fI((long)minorProtocolVersion);
else
if (ap.LK(name,"BlockSize"))
return fS().fI((long)blockSize);
else
if (ap.LK(name,"TempPath"))
return fS().fI(tempPath);
else
return base.Lj(name);
}
protected override void 
u(string name,string value)
{
if (ap.LK(name,"MajorProtocolVersion"))
majorProtocolVersion=fS().H(value);
else
if (ap.LK(name,"MinorProtocolVersion"))
minorProtocolVersion=fS().H(value);
else
if (ap.LK(name,"BlockSize"))
blockSize=fS().H(value);
else
if (ap.LK(name,"TempPath"))
tempPath=fS().w(value);
else
base.u(name,value);
}
/// <summary>
/// Runs the base step first, then Reset, so the defaults of this class are applied last.
/// </summary>
protected override void 
fj()
{
base.fj();
Reset();
}
/// <summary>
/// The helper objects and the objects list are created before Reset, because Reset calls methods on
/// them and clears the list.
/// </summary>
public dkY(object host,object parameter)
: base(host,parameter)
{
if (host is dwz)
owner=(dwz)host;
client=null;
certificate=null;
key=null;
ewx=new Rk();
ewy=new Ra();
ewz=new RN();
objects=new dwa();
exg=new dYR();
Reset();
dYN.l().k();
}
/// <summary>
/// Every owned helper goes through ap.fQ before the base step; the encoder, certificate and key are
/// optional and are handled only when set.
/// </summary>
public override void 
fy()
{
object obj;
obj=client;
ap.fQ(ref obj);
client=(SBKMIPClient.TElKMIPClient)obj;
obj=objects;
ap.fQ(ref obj);
objects=(dwa)obj;
obj=ewx;
ap.fQ(ref obj);
ewx=(Rk)obj;
obj=ewy;
ap.fQ(ref obj);
ewy=(Ra)obj;
obj=ewz;
ap.fQ(ref obj);
ewz=(RN)obj;
obj=exg;
ap.fQ(ref obj);
exg=(dYR)obj;
if ((object)encoder!=null)
{
obj=encoder;
ap.fQ(ref obj);
encoder=(SBKMIPMessageEncoding.TElKMIPEncoder)obj;
}
if ((object)certificate!=null)
{
obj=certificate;
ap.fQ(ref obj);
certificate=(dYm)obj;
}
if ((object)key!=null)
{
obj=key;
ap.fQ(ref obj);
key=(pd)obj;
}
base.fy();
}
[ag("SetRequestBytes")]
public void 
q(byte[] value)
{
requestBytes=ap.CS(value);
}
[ag("SetResponseBytes")]
public void 
cw(byte[] value)
{
responseBytes=ap.CS(value);
}
/// <summary>
/// Certifies the key keyId. When a certificate is pinned, its subject (sM) and issuer (sV) DN
/// strings go into the template; a DN that fails to parse is skipped and the rest continues. On
/// success the new id is identifiers[0], and activation, if asked for, runs as a separate request.
/// </summary>
[ag("Generate")]
public string 
fS(string keyId,bool activate)
{
SBKMIPAttributes.TElKMIPTemplateAttribute template=null;
string result=default(string);
if (ap.fb(keyId))
ap.LS(1048577,"No unique identified specified");
InitRequest();
template=new SBKMIPAttributes.TElKMIPTemplateAttribute();
try
{
template.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateKeyUsage(null));
if (certificate!=null)
{
SBRDN.TElRelativeDistinguishedName rdn=null;
try
{
rdn=new SBRDN.TElRelativeDistinguishedName();
if (!ap.fb(certificate.sM()))
{
try
{
rdn.LoadFromDNString(certificate.sM(),true);
template.AddX509CertificateSubject(rdn.SaveToBuffer(),new byte[0][]);
}
catch (System.Exception){
}
}
if (!ap.fb(certificate.sV()))
{
try
{
rdn.LoadFromDNString(certificate.sV(),true);
template.AddX509CertificateIssuer(rdn.SaveToBuffer(),new byte[0][]);
}
catch (System.Exception){
}
}
}
finally {
object obj;
obj=rdn;
ap.fQ(ref obj);
rdn=(SBRDN.TElRelativeDistinguishedName)obj;
}
}
client.Certify(keyId,template,(SBKMIPOperations.TElKMIPMessageExtension)null);
SendRequest();
}
finally {
object obj;
obj=template;
ap.fQ(ref obj);
template=(SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
}
if (ap.fb(lastError))
{
result=identifiers[0];
if (activate)
{
InitRequest();
client.ActivateObject(result,null);
SendRequest();
}
}
else
ap.LS(20971521,lastError);
return result;
}
/// <summary>
/// Creates a key pair when dkm.H recognises keyAlgorithm, or a single symmetric object when only
/// dkm.x does; a name neither recognises is refused. Domain parameters are added only when
/// dkm.Ho(scheme) is not -1, and the length only when it is above 0. The result joins every id with
/// erv: a pair ["a","b"] gives "a"+erv+"b", and a symmetric key gives just its id.
/// </summary>
[ag("GenerateKey")]
public string 
d(string keyAlgorithm,string scheme,string schemeParams,int keyLength,string group,bool activate)
{
SBKMIPAttributes.TElKMIPTemplateAttribute template=null;
string result=default(string);
if (dkm.H(keyAlgorithm)==-1&&dkm.x(keyAlgorithm)==-1)
ap.LS(20971523,"Unsupported key algorithm");
InitRequest();
template=new SBKMIPAttributes.TElKMIPTemplateAttribute();
try
{
int domainParameters;
template.AddCryptographicUsageMask(911);
if (!SBStrUtils.__Global.StringIsEmpty(group))
template.AddObjectGroup(group,0);
if (dkm.H(keyAlgorithm)!=-1)
template.AddCryptographicAlgorithm(dkm.H(keyAlgorithm));
else
template.AddCryptographicAlgorithm(dkm.x(keyAlgorithm));
domainParameters=dkm.Ho(scheme);
if (domainParameters!=-1)
template.AddCryptographicDomainParameters(0,domainParameters);
if (keyLength>0)
template.AddCryptographicLength(keyLength);
if (dkm.H(keyAlgorithm)!=-1)
client.CreateKeyPair(template,(SBKMIPAttributes.TElKMIPTemplateAttribute)null,(SBKMIPAttributes.TElKMIPTemplateAttribute)null,(SBKMIPOperations.TElKMIPMessageExtension)null);
else
client.CreateObject(2,template,(SBKMIPOperations.TElKMIPMessageExtension)null);
SendRequest();
}
finally {
object obj;
obj=template;
ap.fQ(ref obj);
template=(SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
}
if (ap.fb(lastError))
{
int last;
int index;
// All new ids are activated in one batched request, one ActivateObject per id.
if (activate)
{
InitRequest();
string[] ids;
int idCount;
ids=identifiers;
if (ids!=null)
idCount=((System.Array)ids).Length;
else
{
idCount=0;
}
last=idCount-1;
index=0;
if (index<=last)
{
last++;
do
{
client.ActivateObject(identifiers[index],null);
index++;
}while(index!=last);
}
SendRequest();
}
result=identifiers[0];
string[] resultIds;
int resultCount;
resultIds=identifiers;
if (resultIds!=null)
resultCount=((System.Array)resultIds).Length;
else
{
resultCount=0;
}
last=resultCount-1;
index=1;
if (index<=last)
{
last++;
do
{
result=result+erv+identifiers[index];
index++;
}while(index!=last);
}
}
else
ap.LS(20971521,lastError);
return result;
}
/// <summary>
/// Requires a pinned certificate. It first registers the certificate's key material (the private
/// part only when includeKey is set), then registers the certificate linked to the public key id.
/// On success it returns certificateId+erv+privateId+erv+publicId; on failure it removes the keys
/// it just registered before the error call.
/// </summary>
[ag("Add")]
public string 
e(bool includeKey,string group,bool activate)
{
SBKMIPCommon.TElKMIPObject certificateObject=null;
SBKMIPAttributes.TElKMIPTemplateAttribute template=null;
string result=default(string);
if (certificate==null)
ap.LS(1048578,"This operation requires a certificate to be pinned");
string privateKeyId=RegisterKeyMaterial(certificate.sA().KeyMaterial,group,includeKey,activate);
// The split keeps one character after the separator index, so it relies on erv being one character
// long. Example: erv+"18" splits at 0, giving a public id of "18" and an empty private id.
int separatorIndex=SBStrUtils.__Global.StringIndexOf(privateKeyId,erv);
string publicKeyId=SBStrUtils.__Global.StringSubstring(privateKeyId,separatorIndex+1);
privateKeyId=SBStrUtils.__Global.StringRemove(privateKeyId,separatorIndex);
InitRequest();
certificateObject=SBKMIPUtils.TElKMIPUtils.SetCertificate(certificate.sA(),0);
try
{
template=new SBKMIPAttributes.TElKMIPTemplateAttribute();
try
{
template.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateKeyUsage(certificate.sA()));
if (!SBStrUtils.__Global.StringIsEmpty(group))
template.AddObjectGroup(group,0);
if (!ap.fb(publicKeyId))
template.AddLink(258,publicKeyId,0);
client.RegisterObject(1,certificateObject,template,null);
SendRequest();
}
finally {
object obj;
obj=template;
ap.fQ(ref obj);
template=(SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
}
if (ap.fb(lastError))
{
result=identifiers[0]+erv+privateKeyId+erv+publicKeyId;
if (activate)
{
InitRequest();
client.ActivateObject(identifiers[0],null);
SendRequest();
}
}
else
{
if (!ap.fb(privateKeyId))
cc(privateKeyId);
if (!ap.fb(publicKeyId))
cc(publicKeyId);
ap.LS(20971521,lastError);
}
}
finally {
object obj;
obj=certificateObject;
ap.fQ(ref obj);
certificateObject=(SBKMIPCommon.TElKMIPObject)obj;
}
return result;
}
/// <summary>
/// Requires a pinned key. Symmetric material is registered with its own object type and can be
/// activated afterwards, public-key material goes through RegisterKeyMaterial with its private part
/// included, and any other material is refused.
/// </summary>
[ag("AddKey")]
public string 
fu(string group,bool activate)
{
SBKMIPCommon.TElKMIPObject keyObject=null;
SBKMIPAttributes.TElKMIPTemplateAttribute template=null;
string result=default(string);
if (key==null)
ap.LS(1048578,"This operation requires a key to be pinned");
if (key.a is SBSymmetricCrypto.TElSymmetricKeyMaterial)
{
keyObject=SBKMIPUtils.TElKMIPUtils.SetSymmetricKey(key.a as SBSymmetricCrypto.TElSymmetricKeyMaterial,1);
try
{
InitRequest();
template=new SBKMIPAttributes.TElKMIPTemplateAttribute();
try
{
template.AddCryptographicUsageMask(911);
if (!SBStrUtils.__Global.StringIsEmpty(group))
template.AddObjectGroup(group,0);
client.RegisterObject(2,keyObject,template,null);
SendRequest();
}
finally {
object obj;
obj=template;
ap.fQ(ref obj);
template=(SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
}
}
finally {
object obj;
obj=keyObject;
ap.fQ(ref obj);
keyObject=(SBKMIPCommon.TElKMIPObject)obj;
}
if (ap.fb(lastError))
{
result=identifiers[0];
if (activate)
{
InitRequest();
client.ActivateObject(result,null);
SendRequest();
}
}
else
ap.LS(20971521,lastError);
}
else
if (key.a is SBPublicKeyCrypto.TElPublicKeyMaterial)
result=RegisterKeyMaterial(key.a as SBPublicKeyCrypto.TElPublicKeyMaterial,group,true,activate);
else
ap.LS(20971524,"Invalid key");
return result;
}
/// <summary>
/// Reads State and Deactivation Date first, because an object whose state is 2 gets a deactivation
/// date one minute in the past before the destroy. The date is modified when one exists and added
/// otherwise. Each step checks lastError before going on.
/// </summary>
[ag("Remove")]
public void 
cc(string id)
{
string[] names;
names=null;
if (ap.fb(id))
ap.LS(1048577,"No unique identified specified");
InitRequest();
SBUtils.__Global.SetLength(ref names,2);
names[0]="State";
names[1]="Deactivation Date";
client.GetAttributes(id,names,null);
SendRequest();
if (!ap.fb(lastError))
ap.LS(20971521,lastError);
if (objectState==2)
{
SBKMIPAttributes.TElKMIPAttribute attribute=null;
InitRequest();
attribute=new SBKMIPAttributes.TElKMIPDeactivationDateAttribute(SBDateUtils.__Global.DateTimeAddMinutes(SBDateUtils.__Global.DateTimeNow(),-1));
try
{
if (hasDeactivationDate)
client.ModifyAttribute(attribute,id,null);
else
client.AddAttribute(attribute,id,null);
SendRequest();
}
finally {
object obj;
obj=attribute;
ap.fQ(ref obj);
attribute=(SBKMIPAttributes.TElKMIPAttribute)obj;
}
if (!ap.fb(lastError))
ap.LS(20971521,lastError);
}
InitRequest();
client.DestroyObject(id,null);
SendRequest();
if (!ap.fb(lastError))
ap.LS(20971521,lastError);
}
[ag("Activate")]
public void 
cp(string id)
{
if (ap.fb(id))
ap.LS(1048577,"No unique identified specified");
InitRequest();
client.ActivateObject(id,null);
SendRequest();
if (!ap.fb(lastError))
ap.LS(20971521,lastError);
}
/// <summary>
/// Accepts only objects whose state is 1 or 2 and sets the deactivation date to now, with the same
/// choice between add and modify as Remove.
/// </summary>
[ag("Deactivate")]
public void 
cB(string id)
{
string[] names;
names=null;
if (ap.fb(id))
ap.LS(1048577,"No unique identified specified");
InitRequest();
SBUtils.__Global.SetLength(ref names,2);
names[0]="State";
names[1]="Deactivation Date";
client.GetAttributes(id,names,null);
SendRequest();
if (!ap.fb(lastError))
ap.LS(20971521,lastError);
if (objectState==2||objectState==1)
{
SBKMIPAttributes.TElKMIPAttribute attribute=null;
InitRequest();
attribute=new SBKMIPAttributes.TElKMIPDeactivationDateAttribute(SBDateUtils.__Global.DateTimeNow());
try
{
if (hasDeactivationDate)
client.ModifyAttribute(attribute,id,null);
else
client.AddAttribute(attribute,id,null);
SendRequest();
}
finally {
object obj;
obj=attribute;
ap.fQ(ref obj);
attribute=(SBKMIPAttributes.TElKMIPAttribute)obj;
}
if (!ap.fb(lastError))
ap.LS(20971521,lastError);
}
else
ap.LS(1048577,"Object with the specified unique identifier not in pre-active or active state");
}
/// <summary>
/// query must be empty, "*" or "objectid". Each set bit of objectTypes (1, 2, 4, 8) becomes its own
/// Locate for type code 1, 2, 3 or 4, and a value of zero or less sends one unfiltered Locate.
/// Example: objectTypes 5 sends two Locates, for types 1 and 3, whose ids accumulate in objects.
/// </summary>
[ag("List")]
public void 
y(int objectTypes,string query,int offset,int maxItems,bool freshOnly)
{
string[] names=null;
if (SBStrUtils.__Global.StringIsEmpty(query)||SBStrUtils.__Global.StringEquals(query,"*")||SBStrUtils.__Global.StringEquals(query,"objectid",true))
{
objects.Clear();
int groupMember;
if (freshOnly)
groupMember=1;
else
groupMember=0;
if (objectTypes>0)
{
SBKMIPAttributes.TElKMIPAttributesList filter=null;
if ((objectTypes&1)!=0)
{
InitRequest();
filter=new SBKMIPAttributes.TElKMIPAttributesList();
try
{
filter.AddObjectType(1);
client.Locate(filter,maxItems,offset,1,groupMember,null);
SendRequest();
if (!ap.fb(lastError))
ap.LS(20971521,lastError);
}
finally {
object obj;
obj=filter;
ap.fQ(ref obj);
filter=(SBKMIPAttributes.TElKMIPAttributesList)obj;
}
}
if ((objectTypes&2)!=0)
{
InitRequest();
filter=new SBKMIPAttributes.TElKMIPAttributesList();
try
{
filter.AddObjectType(2);
client.Locate(filter,maxItems,offset,1,groupMember,null);
SendRequest();
if (!ap.fb(lastError))
ap.LS(20971521,lastError);
}
finally {
object obj;
obj=filter;
ap.fQ(ref obj);
filter=(SBKMIPAttributes.TElKMIPAttributesList)obj;
}
}
if ((objectTypes&4)!=0)
{
InitRequest();
filter=new SBKMIPAttributes.TElKMIPAttributesList();
try
{
filter.AddObjectType(3);
client.Locate(filter,maxItems,offset,1,groupMember,null);
SendRequest();
if (!ap.fb(lastError))
ap.LS(20971521,lastError);
}
finally {
object obj;
obj=filter;
ap.fQ(ref obj);
filter=(SBKMIPAttributes.TElKMIPAttributesList)obj;
}
}
if ((objectTypes&8)!=0)
{
InitRequest();
filter=new SBKMIPAttributes.TElKMIPAttributesList();
try
{
filter.AddObjectType(4);
client.Locate(filter,maxItems,offset,1,groupMember,null);
SendRequest();
if (!ap.fb(lastError))
ap.LS(20971521,lastError);
}
finally {
object obj;
obj=filter;
ap.fQ(ref obj);
filter=(SBKMIPAttributes.TElKMIPAttributesList)obj;
}
}
}
else
{
InitRequest();
client.Locate(null,maxItems,offset,1,groupMember,null);
SendRequest();
if (!ap.fb(lastError))
ap.LS(20971521,lastError);
}
// Unless only ids were asked for, a single batched request gets ten attributes for every found
// object. The flag stays set until the finally block, so the handler fills the entries.
if (objects.get_Count()>0&&!SBStrUtils.__Global.StringEquals(query,"objectid",true))
{
collectingObjectInfo=true;
try
{
names=ap.fa(names,10);
names[0]="Object Type";
names[1]="Object Group";
names[2]="Name";
names[3]="Cryptographic Algorithm";
names[4]="Cryptographic Length";
names[5]="Certificate Length";
names[6]="Certificate Subject";
names[7]="Digest";
names[8]="Cryptographic Usage Mask";
names[9]="Activation Date";
InitRequest();
int last;
int index;
last=objects.get_Count()-1;
index=0;
if (index<=last)
{
last++;
do
{
client.GetAttributes(objects.Y(index).Ar(),names,null);
index++;
}while(index!=last);
}
SendRequest();
if (!ap.fb(lastError))
ap.LS(20971521,lastError);
}
finally {
collectingObjectInfo=false;
}
}
}
else
ap.LS(1048580,"Unsupported filter parameter");
}
/// <summary>
/// Clears the pinned certificate so a failure cannot leave an old one behind, then reads the object
/// in mode 1.
/// </summary>
[ag("Read")]
public void 
co(string id)
{
if (ap.fb(id))
ap.LS(1048577,"No unique identified specified");
Y(null);
InitRequest();
getObjectMode=1;
client.GetObject(id,(SBKMIPCommon.TELKMPKeyWrappingSpecification)null,(SBKMIPOperations.TElKMIPMessageExtension)null);
SendRequest();
if (!ap.fb(lastError))
ap.LS(20971521,lastError);
}
/// <summary>
/// Clears the pinned key, then reads the object in mode 4.
/// </summary>
[ag("ReadKey")]
public void 
cH(string id)
{
if (ap.fb(id))
ap.LS(1048577,"No unique identified specified");
A(null);
InitRequest();
getObjectMode=4;
client.GetObject(id,(SBKMIPCommon.TELKMPKeyWrappingSpecification)null,(SBKMIPOperations.TElKMIPMessageExtension)null);
SendRequest();
if (!ap.fb(lastError))
ap.LS(20971521,lastError);
}
/// <summary>
/// Clears objects, then reads in mode 0, so the single returned object becomes the only entry.
/// </summary>
[ag("ReadObject")]
public void 
cG(string id)
{
if (ap.fb(id))
ap.LS(1048577,"No unique identified specified");
objects.Clear();
InitRequest();
getObjectMode=0;
client.GetObject(id,(SBKMIPCommon.TELKMPKeyWrappingSpecification)null,(SBKMIPOperations.TElKMIPMessageExtension)null);
SendRequest();
if (!ap.fb(lastError))
ap.LS(20971521,lastError);
}
/// <summary>
/// attributeName may be "Name" or "Name:index". For example, "Name:2" targets index 2 and "Name"
/// targets index 0, while names with more than one colon or a non-numeric index are refused. When
/// adding or changing, the current value is read first: an empty result leads to AddAttribute,
/// anything else to ModifyAttribute. Note that the read uses the full attributeName, including any
/// index suffix.
/// </summary>
[ag("SetAttribute")]
public void 
K(string id,string attributeName,string attributeValue,bool remove)
{
string name=null;
string[] names=null;
if (ap.fb(id))
ap.LS(1048577,"No unique identified specified");
if (ap.fb(attributeName))
ap.LS(1048577,"No attribute name specified");
string[] parts;
parts=SBStrUtils.__Global.StringSplit(attributeName,':',true);
int partCount;
if (parts!=null)
partCount=((System.Array)parts).Length;
else
{
partCount=0;
}
int attributeIndex;
if (partCount==2)
{
name=parts[0];
try
{
attributeIndex=SBStrUtils.__Global.StrToInt(parts[1]);
}
catch (System.Exception){
ap.LS(1048577,"Invalid attribute name");
return;
}
}
else
{
if (partCount==1)
{
name=attributeName;
attributeIndex=0;
}
else
{
attributeIndex=-1;
ap.LS(1048577,"Invalid attribute name");
}
}
if (remove)
{
InitRequest();
client.DeleteAttribute(name,attributeIndex,id,(SBKMIPOperations.TElKMIPMessageExtension)null);
SendRequest();
if (!ap.fb(lastError))
ap.LS(20971521,lastError);
}
else
{
SBKMIPAttributes.TElKMIPAttribute attribute=null;
if (ap.fb(attributeValue))
ap.LS(1048577,"No attribute value specified");
readAttributeValue="";
readingAttribute=true;
try
{
names=ap.fa(names,1);
names[0]=attributeName;
InitRequest();
client.GetAttributes(id,names,null);
SendRequest();
if (!ap.fb(lastError))
ap.LS(20971521,lastError);
}
finally {
readingAttribute=false;
}
attribute=dkm.A(name,attributeValue);
if (attribute==null)
ap.LS(1048577,"Invalid attribute value");
try
{
attribute.Index=attributeIndex;
InitRequest();
if (SBStrUtils.__Global.StringIsEmpty(readAttributeValue))
client.AddAttribute(attribute,id,null);
else
client.ModifyAttribute(attribute,id,null);
SendRequest();
if (!ap.fb(lastError))
ap.LS(20971521,lastError);
}
finally {
object obj;
obj=attribute;
ap.fQ(ref obj);
attribute=(SBKMIPAttributes.TElKMIPAttribute)obj;
}
}
}
/// <summary>
/// Sends one GetAttributes in single-attribute mode and returns the string the handler stored. The
/// flag is cleared in the finally block, so a failure does not leave later GetAttributes responses
/// going to this branch.
/// </summary>
[ag("ReadAttribute")]
public string 
fX(string id,string attributeName)
{
string[] names=null;
string result=default(string);
if (ap.fb(id))
ap.LS(1048577,"No unique identified specified");
if (ap.fb(attributeName))
ap.LS(1048577,"No attribute name specified");
readAttributeValue="";
readingAttribute=true;
try
{
names=ap.fa(names,1);
names[0]=attributeName;
InitRequest();
client.GetAttributes(id,names,null);
SendRequest();
if (ap.fb(lastError))
result=readAttributeValue;
else
ap.LS(20971521,lastError);
}
finally {
readingAttribute=false;
}
return result;
}
/// <summary>
/// Sends the caller's bytes as they are, without InitRequest or encoding, and returns the raw
/// response. rawRequest keeps HandleResponse from decoding it, and the finally block turns raw mode
/// off again.
/// </summary>
[ag("CustomRequest")]
public byte[] 
ce(byte[] request)
{
byte[] result=default(byte[]);
rawRequest=true;
try
{
PerformRequest(request);
if (ap.fb(lastError))
result=responseBytes;
else
ap.LS(20971521,lastError);
}
finally {
rawRequest=false;
}
return result;
}
/// <summary>
/// Exactly one input source (file, stream or non-empty bytes) must be given, and the output file
/// and output stream are mutually exclusive. When hashAlgorithm is empty, the hash id defaults to
/// 4, and an unmapped name (-1) is refused. The input is read in full, then sent in one request or
/// in blockSize chunks that carry the correlation value forward.
/// </summary>
[ag("Sign")]
public void 
Q(string keyId,string algorithm,string padding,string hashAlgorithm,bool inputIsHash)
{
int sourceCount;
System.IO.Stream source=null;
byte[] input=null;
int offset;
if (ap.fb(keyId))
ap.LS(1048577,"No unique identified specified");
if (inputIsHash)
ap.LS(1048577,"Unsupported InputIsHash mode");
sourceCount=0;
if (!ap.fb(inputFile))
sourceCount++;
if (inputStream!=null)
sourceCount++;
byte[] inputData=inputBytes;
int inputDataLength;
if (inputData!=null)
inputDataLength=((System.Array)inputData).Length;
else
{
inputDataLength=0;
}
if (inputDataLength>0)
sourceCount++;
if (sourceCount==0)
ap.LS(1048578,"Neither input filename nor an input stream have been provided");
if (sourceCount>1)
ap.LS(1048578,"Either input filename or input stream should be specified, but not both");
if (!ap.fb(inputFile)&&!System.IO.File.Exists(inputFile))
ap.LS(20971522,"The input file does not exist");
if (!ap.fb(outputFile)&&outputStream!=null)
ap.LS(1048578,"Either output filename or output stream should be specified, but not both");
int hashAlgorithmId;
hashAlgorithmId=4;
if (!SBStrUtils.__Global.StringIsEmpty(hashAlgorithm))
hashAlgorithmId=SBKMIPCommon.__Global.KMIPHashAlgorithm(dYz.kY(hashAlgorithm));
if (hashAlgorithmId==-1)
ap.LS(1048578,"Unsupported hash algorithm");
if (!ap.fb(inputFile))
{
source=EV.D(inputFile);
try
{
input=SBStreams.__Global.StreamReadAll(source);
}
finally {
object obj;
obj=source;
ap.fQ(ref obj);
source=(System.IO.Stream)obj;
}
}
else
if (inputStream!=null)
{
source=inputStream;
input=SBStreams.__Global.StreamReadAll(source);
}
else
input=ap.CS(inputBytes);
resultData=SBUtils.__Global.EmptyArray();
correlationValue=SBUtils.__Global.EmptyArray();
offset=0;
for(;;)
{
bool initIndicator=false;
bool finalIndicator=false;
int totalLength;
if (input!=null)
totalLength=((System.Array)input).Length;
else
{
totalLength=0;
}
int chunkLength=totalLength;
// The indicators are compared against the full length. Example with 10 bytes and blockSize 4: the
// first pass sets init and sends 4 bytes, the second sends 4 with neither flag, and the third sets
// final (8+4 >= 10) and sends min(4,2) = 2. Offset then reaches 10 and the loop stops.
if (blockSize>0&&offset==0&&blockSize<chunkLength)
initIndicator=true;
if (blockSize>0&&offset!=0&&offset+blockSize>=chunkLength)
finalIndicator=true;
InitRequest();
SBKMIPAttributes.TElKMIPCryptographicParameters parameters=new SBKMIPAttributes.TElKMIPCryptographicParameters();
try
{
try
{
if (!ap.fb(algorithm))
{
int algorithmId;
algorithmId=dkm.H(algorithm);
if (algorithmId==-1)
ap.LS(1048577,"Unsupported encryption algorithm");
parameters.CryptographicAlgorithm=algorithmId;
}
parameters.HashAlgorithm=hashAlgorithmId;
if (!ap.fb(padding))
parameters.PaddingMethod=dkm.k(padding);
if (blockSize>0)
{
chunkLength=(int)SBUtils.__Global.Min((long)blockSize,(long)(totalLength-offset));
client.Sign(keyId,parameters,SBBufferUtils.__Global.CloneArray(input,offset,chunkLength),correlationValue,initIndicator,finalIndicator,null);
}
else
client.Sign(keyId,parameters,input,correlationValue,initIndicator,finalIndicator,null);
offset+=chunkLength;
SendRequest();
}
catch (System.Exception ex){
lastError=ex.Message;
break;
}
}
finally {
object obj;
obj=parameters;
ap.fQ(ref obj);
parameters=(SBKMIPAttributes.TElKMIPCryptographicParameters)obj;
}
// The loop also ends at once for empty input, since offset 0 is not below totalLength 0, so
// exactly one request is sent.
if (!(offset<totalLength&&ap.fb(lastError)))
break;
}
if (ap.fb(lastError))
{
// The result always goes into outputBytes, and also into the output file or the output stream when
// one is set.
outputBytes=SBBufferUtils.__Global.CloneArray(resultData);
if (!ap.fb(outputFile))
{
System.IO.Stream output;
output=EV.v(outputFile);
try
{
SBStreams.__Global.StreamWrite(output,resultData);
}
finally {
object obj;
obj=output;
ap.fQ(ref obj);
output=(System.IO.Stream)obj;
}
}
else
if (outputStream!=null)
SBStreams.__Global.StreamWrite(outputStream,resultData);
}
else
ap.LS(20971521,lastError);
}
/// <summary>
/// Reads the signature from the input source and the signed data from the data source; each must
/// have exactly one source. Verification is one request with no chunking. Its outcome is in
/// signatureValidationResult, which is reset to 1 before sending.
/// </summary>
[ag("Verify")]
public void 
h(string keyId,string algorithm,string padding,string hashAlgorithm,bool inputIsHash)
{
int sourceCount;
System.IO.Stream source=null;
byte[] signature=null;
int dataSourceCount;
System.IO.Stream dataSource=null;
byte[] data=null;
SBKMIPAttributes.TElKMIPCryptographicParameters parameters=null;
if (ap.fb(keyId))
ap.LS(1048577,"No unique identified specified");
if (inputIsHash)
ap.LS(1048577,"Unsupported InputIsHash mode");
sourceCount=0;
if (!ap.fb(inputFile))
sourceCount++;
if (inputStream!=null)
sourceCount++;
byte[] inputData=inputBytes;
int inputDataLength;
if (inputData!=null)
inputDataLength=((System.Array)inputData).Length;
else
{
inputDataLength=0;
}
if (inputDataLength>0)
sourceCount++;
if (sourceCount==0)
ap.LS(1048578,"Neither input filename nor an input stream have been provided");
if (sourceCount>1)
ap.LS(1048578,"Either input filename or input stream should be specified, but not both");
if (!ap.fb(inputFile)&&!System.IO.File.Exists(inputFile))
ap.LS(20971522,"The input file does not exist");
int hashAlgorithmId=4;
if (!SBStrUtils.__Global.StringIsEmpty(hashAlgorithm))
hashAlgorithmId=SBKMIPCommon.__Global.KMIPHashAlgorithm(dYz.kY(hashAlgorithm));
dataSourceCount=0;
if (!ap.fb(dataFile))
dataSourceCount++;
if (dataStream!=null)
dataSourceCount++;
byte[] dataData=dataBytes;
int dataDataLength;
if (dataData!=null)
dataDataLength=((System.Array)dataData).Length;
else
{
dataDataLength=0;
}
if (dataDataLength>0)
dataSourceCount++;
if (dataSourceCount==0)
ap.LS(1048578,"Neither data filename nor a data stream have been provided");
if (dataSourceCount>1)
ap.LS(1048578,"Either data filename or data stream should be specified, but not both");
if (!ap.fb(dataFile)&&!System.IO.File.Exists(dataFile))
ap.LS(20971522,"Data file does not exist");
signatureValidationResult=1;
resultData=SBUtils.__Global.EmptyArray();
correlationValue=SBUtils.__Global.EmptyArray();
if (!ap.fb(inputFile))
{
source=EV.D(inputFile);
try
{
signature=SBStreams.__Global.StreamReadAll(source);
}
finally {
object obj;
obj=source;
ap.fQ(ref obj);
source=(System.IO.Stream)obj;
}
}
else
if (inputStream!=null)
{
source=inputStream;
signature=SBStreams.__Global.StreamReadAll(source);
}
else
signature=ap.CS(inputBytes);
if (!ap.fb(dataFile))
{
dataSource=EV.D(dataFile);
try
{
data=SBStreams.__Global.StreamReadAll(dataSource);
}
finally {
object obj;
obj=dataSource;
ap.fQ(ref obj);
dataSource=(System.IO.Stream)obj;
}
}
else
if (dataStream!=null)
{
dataSource=dataStream;
data=SBStreams.__Global.StreamReadAll(dataSource);
}
else
data=ap.CS(dataBytes);
InitRequest();
parameters=new SBKMIPAttributes.TElKMIPCryptographicParameters();
try
{
if (!ap.fb(algorithm))
{
int algorithmId;
algorithmId=dkm.H(algorithm);
if (algorithmId==-1)
ap.LS(1048577,"Unsupported encryption algorithm");
parameters.CryptographicAlgorithm=algorithmId;
}
parameters.HashAlgorithm=hashAlgorithmId;
if (!ap.fb(padding))
parameters.PaddingMethod=dkm.k(padding);
client.SignatureVerify(keyId,parameters,data,signature,null,false,false,null);
SendRequest();
}
finally {
object obj;
obj=parameters;
ap.fQ(ref obj);
parameters=(SBKMIPAttributes.TElKMIPCryptographicParameters)obj;
}
if (!ap.fb(lastError))
ap.LS(20971521,lastError);
}
/// <summary>
/// Same source rules and chunk loop as Sign. The algorithm name is tried with dkm.x first and then
/// with dkm.H. A null or empty iv sets RandomIV, so the server picks the IV, which is then
/// available in lastIV. The same iv argument goes with every chunk.
/// </summary>
[ag("Encrypt")]
public void 
I(string keyId,string algorithm,byte[] iv,string mode,string padding,int tagLength)
{
int sourceCount;
System.IO.Stream source=null;
byte[] input=null;
int offset;
if (ap.fb(keyId))
ap.LS(1048577,"No unique identified specified");
sourceCount=0;
if (!ap.fb(inputFile))
sourceCount++;
if (inputStream!=null)
sourceCount++;
byte[] inputData=inputBytes;
int inputDataLength;
if (inputData!=null)
inputDataLength=((System.Array)inputData).Length;
else
{
inputDataLength=0;
}
if (inputDataLength>0)
sourceCount++;
if (sourceCount==0)
ap.LS(1048578,"Neither input filename nor an input stream have been provided");
if (sourceCount>1)
ap.LS(1048578,"Either input filename or input stream should be specified, but not both");
if (!ap.fb(inputFile)&&!System.IO.File.Exists(inputFile))
ap.LS(20971522,"The input file does not exist");
if (!ap.fb(outputFile)&&outputStream!=null)
ap.LS(1048578,"Either output filename or output stream should be specified, but not both");
if (!ap.fb(inputFile))
{
source=EV.D(inputFile);
try
{
input=SBStreams.__Global.StreamReadAll(source);
}
finally {
object obj;
obj=source;
ap.fQ(ref obj);
source=(System.IO.Stream)obj;
}
}
else
if (inputStream!=null)
{
source=inputStream;
input=SBStreams.__Global.StreamReadAll(source);
}
else
input=ap.CS(inputBytes);
resultData=SBUtils.__Global.EmptyArray();
correlationValue=SBUtils.__Global.EmptyArray();
// lastIV is cleared before the run, so a stale IV from an earlier encryption is never reported.
lastIV="";
offset=0;
for(;;)
{
bool initIndicator=false;
bool finalIndicator=false;
int totalLength;
if (input!=null)
totalLength=((System.Array)input).Length;
else
{
totalLength=0;
}
int chunkLength=totalLength;
if (blockSize>0&&offset==0&&blockSize<chunkLength)
initIndicator=true;
if (blockSize>0&&offset!=0&&offset+blockSize>=chunkLength)
finalIndicator=true;
InitRequest();
SBKMIPAttributes.TElKMIPCryptographicParameters parameters=new SBKMIPAttributes.TElKMIPCryptographicParameters();
try
{
try
{
if (!ap.fb(algorithm))
{
int algorithmId;
algorithmId=dkm.x(algorithm);
if (algorithmId==-1)
{
algorithmId=dkm.H(algorithm);
if (algorithmId==-1)
ap.LS(1048577,"Unsupported encryption algorithm");
}
parameters.CryptographicAlgorithm=algorithmId;
}
if (!ap.fb(mode))
parameters.BlockCipherMode=dkm.F(mode);
if (!ap.fb(padding))
parameters.PaddingMethod=dkm.k(padding);
if (tagLength>0)
parameters.TagLength=tagLength;
int ivLength;
if (iv!=null)
ivLength=((System.Array)iv).Length;
else
{
ivLength=0;
}
parameters.RandomIV=ivLength==0;
if (blockSize>0)
{
chunkLength=(int)SBUtils.__Global.Min((long)blockSize,(long)(totalLength-offset));
client.Encrypt(keyId,parameters,SBBufferUtils.__Global.CloneArray(input,offset,chunkLength),iv,correlationValue,initIndicator,finalIndicator,null);
}
else
client.Encrypt(keyId,parameters,input,iv,correlationValue,initIndicator,finalIndicator,null);
offset+=chunkLength;
SendRequest();
}
catch (System.Exception ex){
lastError=ex.Message;
break;
}
}
finally {
object obj;
obj=parameters;
ap.fQ(ref obj);
parameters=(SBKMIPAttributes.TElKMIPCryptographicParameters)obj;
}
if (!(offset<totalLength&&ap.fb(lastError)))
break;
}
if (ap.fb(lastError))
{
outputBytes=SBBufferUtils.__Global.CloneArray(resultData);
if (!ap.fb(outputFile))
{
System.IO.Stream output;
output=EV.v(outputFile);
try
{
SBStreams.__Global.StreamWrite(output,resultData);
}
finally {
object obj;
obj=output;
ap.fQ(ref obj);
output=(System.IO.Stream)obj;
}
}
else
if (outputStream!=null)
SBStreams.__Global.StreamWrite(outputStream,resultData);
}
else
ap.LS(20971521,lastError);
}
/// <summary>
/// Mirrors Encrypt, with the same algorithm lookup and chunking, but without the RandomIV choice
/// and without touching lastIV.
/// </summary>
[ag("Decrypt")]
public void 
T(string keyId,string algorithm,byte[] iv,string mode,string padding,int tagLength)
{
int sourceCount;
System.IO.Stream source=null;
byte[] input=null;
int offset;
if (ap.fb(keyId))
ap.LS(1048577,"No unique identified specified");
sourceCount=0;
if (!ap.fb(inputFile))
sourceCount++;
if (inputStream!=null)
sourceCount++;
byte[] inputData=inputBytes;
int inputDataLength;
if (inputData!=null)
inputDataLength=((System.Array)inputData).Length;
else
{
inputDataLength=0;
}
if (inputDataLength>0)
sourceCount++;
if (sourceCount==0)
ap.LS(1048578,"Neither input filename nor an input stream have been provided");
if (sourceCount>1)
ap.LS(1048578,"Either input filename or input stream should be specified, but not both");
if (!ap.fb(inputFile)&&!System.IO.File.Exists(inputFile))
ap.LS(20971522,"The input file does not exist");
if (!ap.fb(outputFile)&&outputStream!=null)
ap.LS(1048578,"Either output filename or output stream should be specified, but not both");
if (!ap.fb(inputFile))
{
source=EV.D(inputFile);
try
{
input=SBStreams.__Global.StreamReadAll(source);
}
finally {
object obj;
obj=source;
ap.fQ(ref obj);
source=(System.IO.Stream)obj;
}
}
else
if (inputStream!=null)
{
source=inputStream;
input=SBStreams.__Global.StreamReadAll(source);
}
else
input=ap.CS(inputBytes);
resultData=SBUtils.__Global.EmptyArray();
correlationValue=SBUtils.__Global.EmptyArray();
offset=0;
for(;;)
{
bool initIndicator=false;
bool finalIndicator=false;
int totalLength;
if (input!=null)
totalLength=((System.Array)input).Length;
else
{
totalLength=0;
}
int chunkLength=totalLength;
if (blockSize>0&&offset==0&&blockSize<chunkLength)
initIndicator=true;
if (blockSize>0&&offset!=0&&offset+blockSize>=chunkLength)
finalIndicator=true;
InitRequest();
SBKMIPAttributes.TElKMIPCryptographicParameters parameters=new SBKMIPAttributes.TElKMIPCryptographicParameters();
try
{
try
{
if (!ap.fb(algorithm))
{
int algorithmId;
algorithmId=dkm.x(algorithm);
if (algorithmId==-1)
{
algorithmId=dkm.H(algorithm);
if (algorithmId==-1)
ap.LS(1048577,"Unsupported encryption algorithm");
}
parameters.CryptographicAlgorithm=algorithmId;
}
if (!ap.fb(mode))
parameters.BlockCipherMode=dkm.F(mode);
if (!ap.fb(padding))
parameters.PaddingMethod=dkm.k(padding);
if (tagLength>0)
parameters.TagLength=tagLength;
if (blockSize>0)
{
chunkLength=(int)SBUtils.__Global.Min((long)blockSize,(long)(totalLength-offset));
client.Decrypt(keyId,parameters,SBBufferUtils.__Global.CloneArray(input,offset,chunkLength),iv,correlationValue,initIndicator,finalIndicator,null);
}
else
client.Decrypt(keyId,parameters,input,iv,correlationValue,initIndicator,finalIndicator,null);
offset+=chunkLength;
SendRequest();
}
catch (System.Exception ex){
lastError=ex.Message;
break;
}
}
finally {
object obj;
obj=parameters;
ap.fQ(ref obj);
parameters=(SBKMIPAttributes.TElKMIPCryptographicParameters)obj;
}
if (!(offset<totalLength&&ap.fb(lastError)))
break;
}
if (ap.fb(lastError))
{
outputBytes=SBBufferUtils.__Global.CloneArray(resultData);
if (!ap.fb(outputFile))
{
System.IO.Stream output;
output=EV.v(outputFile);
try
{
SBStreams.__Global.StreamWrite(output,resultData);
}
finally {
object obj;
obj=output;
ap.fQ(ref obj);
output=(System.IO.Stream)obj;
}
}
else
if (outputStream!=null)
SBStreams.__Global.StreamWrite(outputStream,resultData);
}
else
ap.LS(20971521,lastError);
}
/// <summary>
/// A property form of the encoding accessors, so the range check in H also applies here.
/// </summary>
[aH("KMIPEncoding")]
public int j_
{
get
{
return p();
}
set
{
H(value);
}
}
/// <summary>
/// Returns the single factory instance that UW creates in its static constructor.
/// </summary>
public override aS.XY 
fS()
{
return (aS.XY)dkY.UW.a;
}
/// <summary>
/// Factory for this component: fu reports the component type, and X builds a new instance from the
/// host and parameter objects.
/// </summary>
public class UW : ddw.Xt
{
internal static readonly dkY.UW a;
public UW()
{
}
public override System.Type 
fu()
{
return typeof(dkY);
}
static UW()
{
a=new dkY.UW();
}
public override object 
X(object ar,object @as)
{
return new dkY(ar,@as);
}
public override void 
fX()
{
base.fX();
}
public override void 
fK()
{
base.fK();
}
}
}
}
