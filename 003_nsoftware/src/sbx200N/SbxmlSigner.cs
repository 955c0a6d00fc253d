/*
 * Signs XML documents or raw data with an XML signature, using a certificate key or an HMAC key,
 * an owner-handled external signing event, or a two-step async exchange. Settings live in
 * protected fields behind Get/Set pairs and wrapper properties. Sign, SignExternal and
 * SignAsyncBegin all run DoSign, which checks the inputs, loads the document or raw bytes, builds
 * a fresh TElXMLSigner through CreateSigner, attaches references and key info, generates and
 * stores the signature, releases the signer and then calls SaveDocument. SignAsyncEnd reloads the
 * document and completes the signature from an async reply. The signer's format and reference
 * events are routed back into this class and, when an owner is set, on to that owner.
 */
using System;
using System.IO;

using System.Windows.Forms;

namespace sbx200N 
{
/// <summary>
/// Signer component; DoSign relies on the signer field being set by CreateSigner for the duration
/// of one call and released by ReleaseSigner in its finally block.
/// </summary>
[fW("XMLSigner", 1794, "")]
public class XMLSignerImpl:fl 
{
/// <summary>
/// Stays null unless AssignOwner received a vXs; event forwarding and SignExternally both check it
/// first.
/// </summary>
protected vXs owner;
/// <summary>
/// Working document. DoSign may replace it, with a fresh document for non-XML input or with the
/// SaveDetached result, before SaveDocument writes it out.
/// </summary>
protected SBXMLCore.TElXMLDOMDocument document;
/// <summary>
/// Non-null only while DoSign or SignAsyncEnd runs. HandleResolveReference checks it for null
/// before using it.
/// </summary>
protected SBXMLSig.TElXMLSigner signer;
protected String inputFile;
protected String outputFile;
protected System.IO.Stream inputStream;
protected System.IO.Stream outputStream;
/// <summary>
/// Caller-supplied bytes persist across calls, but bytes read from a file or stream are cleared at
/// the end of DoSign.
/// </summary>
protected Byte[] inputBytes;
/// <summary>
/// Filled only when neither an output file nor an output stream is set; see SaveDocument.
/// </summary>
protected Byte[] outputBytes;
protected String dataType;
protected String encoding;
protected Boolean writeBOM;
protected Boolean preserveWhitespace;
protected Boolean postProcessDocument;
protected String xmlElement;
/// <summary>
/// Internally owned map. namespacesRef points at it, or is null after a null assignment; the getter
/// returns namespacesRef.
/// </summary>
protected si namespaces;
protected si namespacesRef;
protected mA signingCertificate;
/// <summary>
/// Same owned-copy pattern as namespaces: signingChainRef is what the getter exposes.
/// </summary>
protected lX signingChain;
protected lX signingChainRef;
/// <summary>
/// User references added by AddReference and AddDataReference; indexes here match the first entries
/// of signer.References, which HandleResolveReference depends on.
/// </summary>
protected sg references;
protected sg referencesRef;
/// <summary>
/// Copied into the signer by CreateSigner. The signer's own SignatureType may later be changed
/// inside DoSign, but this field is not.
/// </summary>
protected Int16 signatureType;
protected Int16 canonicalizationMethod;
protected String inclusiveNamespacesPrefixList;
protected String hashAlgorithm;
protected Byte[] hmacKey;
/// <summary>
/// A value of -1 means unset; only values of zero or more are written to the SignedInfo.
/// </summary>
protected Int32 hmacOutputLength;
protected Boolean useHMAC;
protected Boolean usePSS;
protected Boolean includeKey;
protected Boolean includeKeyValue;
protected Int16 includeDataParams;
protected String keyName;
protected String envelopingObjectID;
protected String envelopingObjectEncoding;
protected String envelopingObjectMimeType;
protected String dataURI;
protected Int16 signatureCompliance;
protected String signatureID;
protected String signedInfoID;
protected String signatureValueID;
protected String keyInfoID;
protected String elementFormat;
protected String signaturePrefix;
protected String canonicalizationPrefix;
protected String idAttrName;
protected String idAttrNamespaceURI;
/// <summary>
/// Copy of the last generated signature value; cleared at the start of every signing call.
/// </summary>
protected Byte[] signatureValue;
protected sT formatter;
protected sl customObjects;
protected String tag;
protected String documentID;
protected Zc externalCrypto;
/// <summary>
/// Reads raw (non-XML) input into inputBytes. A named file takes priority; a caller stream is read
/// but not passed to Di.L. With neither set, inputBytes keeps its current content.
/// </summary>
protected void LoadInputData() 
{
try 
{
System.IO.Stream stream;
if (!Di.N(inputFile)) 
{
stream = fQ.P(inputFile);
try 
{
inputBytes = fQ.K(stream);
}
finally 
{
object disposable = stream;
Di.L(ref disposable);
stream = (System.IO.Stream)disposable;
}
}
else 
{
if (inputStream != null) 
{
stream = inputStream;
inputBytes = fQ.K(stream);
}
}
}
catch (System.Exception error) 
{
// Any read failure is passed to fQ.S with the fixed message.
fQ.S(error, "Failed to load the file");
}
}
/// <summary>
/// Adds the single implicit reference used when the caller supplied none. DoSign calls it with null
/// while the signer type is still 2, so the early return below does not apply to that call.
/// </summary>
protected void AddDefaultReference(SBXMLCore.TElXMLDOMElement element)
{
XMLSignerImpl self = this;
// Returns without a reference only when the type is 4 and no element was given.
if (signer.SignatureType != 4 ? false : !(element != null)) return;
SBXMLSec.TElXMLReference reference = new SBXMLSec.TElXMLReference();
signer.References.Add(reference);
reference.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZX.xu(hashAlgorithm));
// Enveloped case: the reference points at the element by id and gets the enveloped-signature
// transform.
if (signer.SignatureType == 4) 
{
string uri;
// A document-root element is referenced with an empty URI, so no id attribute is needed.
if (element.ParentNode is SBXMLCore.TElXMLDOMDocument) 
uri = ""; 
else 
{
uri = sP.J(element, idAttrName, idAttrNamespaceURI);
String currentID = uri;
int idLength;
if (currentID != null) 
idLength = currentID.Length; 
else 
{
idLength = 0;
}
// An element without an id gets one generated as "id-" plus a random value. The id is written back
// onto the element, so the output document carries it.
if (idLength <= 0) 
{
uri = "id-" + Di.xh((Int64)(UInt64)SBRandom.__Global.SBRndGenerate(2147483647u));
sP.I(element, uri, idAttrName, idAttrNamespaceURI);
}
uri = "#" + uri;
}
reference.URI = uri;
reference.URINode = element;
reference.TransformChain.AddEnvelopedSignatureTransform();
}
else 
{
// Enveloping case: the reference targets the Object by id, generating an "id-" id when
// EnvelopingObjectID is empty.
if (signer.SignatureType == 2) 
{
string objectID = signer.EnvelopingObjectID;
int objectIDLength;
if (objectID != null) 
objectIDLength = objectID.Length; 
else 
{
objectIDLength = 0;
}
if (objectIDLength == 0) signer.EnvelopingObjectID = "id-" + Di.xh((Int64)(UInt64)SBRandom.__Global.SBRndGenerate(2147483647u));
reference.URI = "#" + signer.EnvelopingObjectID;
}
else 
{
// Detached and other types reference dataURI. XML data is bound to the document root, raw data to
// a copy of inputBytes.
reference.URI = dataURI;
if (self.IsXMLData()) reference.URINode = document.DocumentElement; else reference.URIData = SBUtils.__Global.CloneArray(inputBytes);
}
}
}
/// <summary>
/// Shared signing routine. external hooks HandleRemoteSign for the signature value; asynchronous
/// starts a DC async sign and returns its state instead of saving a finished signature. Order
/// matters: validate, load, create signer, pick target, add references and key data, generate,
/// apply IDs and prefixes, insert objects, format, save into the document, release, then
/// SaveDocument.
/// </summary>
protected SBDC.TElDCAsyncState DoSign(Boolean external, Boolean asynchronous) 
{
XMLSignerImpl self = this;
SBDC.TElDCAsyncState asyncState = default(SBDC.TElDCAsyncState);
// Non-XML data cannot be enveloped (type 4).
if (self.IsXMLData() ? false : signatureType == 4) Di.w(1048578, "Neither input filename nor an input stream have been provided");
Boolean noInput;
// For XML data with a non-detached type and neither a file nor a stream, the only remaining source
// is inputBytes, so empty bytes mean no input.
if (!(self.IsXMLData() && (signatureType != 1) && Di.N(inputFile)) ? false : inputStream == null) 
{
Byte[] data = inputBytes;
int dataLength;
if (data != null) 
dataLength = data.Length; 
else 
{
dataLength = 0;
}
noInput = dataLength == 0;
}
else 
noInput = false;
if (noInput) Di.w(1048578, "Neither input filename nor an input stream have been provided");
if (canonicalizationMethod == 0) Di.w(1048578, "Requires an explicit canonicalization method");
if (Di.N(inputFile) ? false : !(inputStream == null)) Di.w(1048578, "Either input filename or input stream should be specified, but not both");
if (Di.N(inputFile) ? false : !System.IO.File.Exists(inputFile)) Di.w(39845889, "The input file does not exist");
if (Di.N(outputFile) ? false : !(outputStream == null)) Di.w(1048578, "Either output filename or output stream should be specified, but not both");
// A certificate with a private key is required only for local, synchronous, non-HMAC signing.
// External and async signing get the signature value elsewhere.
if ((external || asynchronous) ? false : !useHMAC) 
{
if (!(signingCertificate != null && signingCertificate.at_ != null)) Di.w(1048578, "No signing certificate is provided");
if (!signingCertificate.at_.PrivateKeyExists) Di.w(1048581, "The certificate does not have an associated private key");
}
outputBytes = Di.w();
signatureValue = Di.w();
object disposable;
if (self.IsXMLData()) 
{
Boolean hasInput;
// Input is present when a file or stream is set, or else when inputBytes is non-empty. With no
// input, the existing document is signed as is.
if (Di.N(inputFile) ? inputStream != null : true) 
hasInput = true; 
else 
{
Byte[] data = inputBytes;
int dataLength;
if (data != null) 
dataLength = data.Length; 
else 
{
dataLength = 0;
}
hasInput = dataLength > 0;
}
if (hasInput) self.LoadDocument();
}
else 
{
// Raw data signing starts from a fresh empty document; the data itself goes into inputBytes.
disposable = document;
Di.L(ref disposable);
document = (SBXMLCore.TElXMLDOMDocument)disposable;
document = new SBXMLCore.TElXMLDOMDocument();
if (Di.N(inputFile) ? inputStream != null : true) self.LoadInputData();
}
SBXMLCore.TElXMLDOMElement targetElement = null;
SBXMLCore.TElXMLDOMNode targetNode = null;
SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
SBXMLSec.TElXMLKeyInfoHMACData hmacData = null;
SBXMLCore.TElXMLDOMDocument sourceDocument = null;
SBXMLSig.TElXMLObject dataObject = null;
signer = CreateSigner();
if (external) 
{
// Only the E() value 0 is accepted for external signing; it selects PKCS#1 remote signatures.
if (self.ExternalCrypto.E() == 0) 
signer.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1; 
else 
Di.w(1048578, "Unsupported async sign method");
signer.RemoteSigningParams.ExternalHashCalculation = externalCrypto.A();
signer.OnRemoteSign += this.HandleRemoteSign;
}
SBCustomCertStorage.TElMemoryCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
try 
{
string baseURI = "";
// Target selection depends on the signer type: 4 needs the element named by xmlElement, and 2
// handles XML nodes or raw data.
if (signer.SignatureType == 4) 
{
targetElement = this.FindTargetElement(document, xmlElement, namespaces);
if (targetElement == null) Di.w(39845896, "XML element not found: " + xmlElement);
}
else 
{
if (signer.SignatureType == 2) 
{
if (self.IsXMLData()) 
{
SBXMLCore.TElXMLNodeSet nodes = sP.Q(document, xmlElement, namespaces);
try 
{
if ((nodes != null ? nodes.Count == 0 : true)) Di.w(39845896, "XML element not found: " + xmlElement);
// A single matching node is enveloped in place. Several nodes switch the signer to type 4: the
// parent of the first node becomes the target, and the nodes are moved into a new Object by
// CreateNodesObject.
if (nodes.Count == 1) 
targetNode = nodes[0]; 
else 
{
// The default reference is added before the type changes, so it points at the enveloping Object id
// rather than at an element.
if (references.get_Count() == 0) self.AddDefaultReference(null);
signer.SignatureType = 4;
targetElement = (SBXMLCore.TElXMLDOMElement)nodes[0].ParentNode;
dataObject = self.CreateNodesObject(nodes);
}
}
finally 
{
disposable = nodes;
Di.L(ref disposable);
nodes = (SBXMLCore.TElXMLNodeSet)disposable;
}
}
else 
{
// Raw data with type 2 is switched to a detached signature (type 1) whose Object holds the data as
// text.
if (references.get_Count() == 0) self.AddDefaultReference(null);
signer.SignatureType = 1;
dataObject = self.CreateDataObject();
}
}
else 
baseURI = dataURI;
}
// User references take precedence. The default reference is added only when there are none, and
// only if the signer has no references yet.
if (references.get_Count() > 0) 
sP.b(references, signer.References, document, inputBytes, namespaces, idAttrName, idAttrNamespaceURI, SBXMLUtils.__Global.StringToXMLString(baseURI)); 
else 
{
if (signer.References.Count == 0) self.AddDefaultReference(targetElement);
}
// The signing certificate and chain go into one memory storage. If it has any certificates, they
// are published as X509 key info.
if (signingCertificate != null && signingCertificate.at_ != null) 
certStorage.Add(signingCertificate.at_, true);
lm.m(signingChain, certStorage, false);
if (certStorage.Count > 0) 
{
x509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false);
x509Data.IncludeKeyValue = includeKeyValue;
x509Data.IncludeDataParams = includeDataParams;
x509Data.CertStorage = certStorage;
signer.KeyData = x509Data;
}
// HMAC replaces any X509 key data, because this assignment comes after it.
if (useHMAC) 
{
hmacData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
hmacData.Key.Key = SBUtils.__Global.CloneArray(hmacKey);
signer.KeyData = hmacData;
signer.SignatureMethodType = 1;
signer.MACMethod = SBXMLSec.__Global.GetMACMethodFromDigestMethod(SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZX.xu(hashAlgorithm)));
}
else 
{
signer.SignatureMethodType = 0;
signer.SignatureMethod = sP.A(certStorage, ZX.xu(hashAlgorithm), usePSS, true);
}
// Hooks and the PrepareSignature notification run before generation, so subclasses and listeners
// can still change the signer.
DoPrepareSignature();
self.O(0, "XMLSigner.PrepareSignature.XMLSigner", signer);
if (asynchronous) 
signer.GenerateSignatureAsync(); 
else 
signer.GenerateSignature();
DoAfterGenerateSignature();
// Prefixes and IDs are applied after GenerateSignature, on the Signature object it produced.
signer.Signature.SignaturePrefix = sP.AE(signaturePrefix);
signer.Signature.SignedInfo.ExclusiveCanonicalizationPrefix = sP.AE(canonicalizationPrefix);
if (!Di.N(signatureID)) 
{
signer.Signature.ID = signatureID;
// Keeps the XAdES target in step with the id; for example, signatureID "Sig1" sets Target to
// "#Sig1".
if ((signer.XAdESProcessor != null) && (signer.XAdESProcessor.QualifyingProperties != null)) signer.XAdESProcessor.QualifyingProperties.Target = "#" + signatureID;
}
if (!Di.N(signedInfoID)) signer.Signature.SignedInfo.ID = signedInfoID;
if (!Di.N(signatureValueID)) signer.Signature.SignatureValue.ID = signatureValueID;
if (!Di.N(keyInfoID)) signer.Signature.KeyInfo.ID = keyInfoID;
if (useHMAC && (hmacOutputLength >= 0)) signer.Signature.SignedInfo.SignatureMethod.HMACOutputLength = hmacOutputLength;
if (dataObject != null) 
{
signer.Signature.Objects.Add(dataObject);
// Ownership of the Object passes to the signature's Objects list. Nulling the local means the
// finally block hands null to Di.L instead of it.
dataObject = null;
}
customObjects.N(signer.Signature.Objects, document);
DoBeforeSign();
self.O(0, "XMLSigner.BeforeSign.XMLSigner", signer);
try 
{
// formatter.U receives the insertion context: the parent and node for single-node enveloping, the
// target element for enveloped, or nulls for detached.
if ((signer.SignatureType == 2) && (targetNode != null)) 
formatter.U(targetNode.ParentNode, targetNode); 
else 
if (signer.SignatureType == 4) 
formatter.U((SBXMLCore.TElXMLDOMNode)targetElement, null); 
else 
formatter.U(null, null);
if (!asynchronous) 
{
// Detached output is a new document returned by SaveDetached. The source document is passed to
// Di.L here.
if (signer.SignatureType == 1) 
{
sourceDocument = document;
document = signer.SaveDetached();
disposable = sourceDocument;
Di.L(ref disposable);
sourceDocument = (SBXMLCore.TElXMLDOMDocument)disposable;
}
else 
{
if (signer.SignatureType == 2) 
signer.SaveEnveloping(targetNode); 
else 
signer.SaveEnveloped(targetElement);
}
}
else 
{
// Async detached signing uses a new empty document as the target; the old one is kept in
// sourceDocument for the finally block.
if (signer.SignatureType == 1) 
{
sourceDocument = document;
document = new SBXMLCore.TElXMLDOMDocument();
targetNode = document;
}
else 
if (targetElement != null) targetNode = targetElement;
SBDC.TSBDCAsyncSignMethod asyncMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
if (externalCrypto.E() == 0) 
asyncMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1; 
else 
Di.w(1048578, "Unsupported async sign method");
SBDCSec.TElDCClientPSKRequestSignatureHandler signatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
SBDCSec.TElDCParameters parameters = new SBDCSec.TElDCParameters();
try 
{
string policy = externalCrypto.dej;
int policyLength;
if (policy != null) 
policyLength = policy.Length; 
else 
{
policyLength = 0;
}
// The policy parameter is added only when externalCrypto.dej is non-empty.
if (policyLength > 0) parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(externalCrypto.dej), 0);
signatureHandler.KeyID = externalCrypto.q();
signatureHandler.KeySecret = externalCrypto.S();
parameters.AsyncSignMethod = asyncMethod;
parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
parameters.SecurityParameters.SignatureHandler = signatureHandler;
parameters.SecurityParameters.UseAuthenticatedRequests = true;
parameters.SecurityParameters.HashAlgorithm = externalCrypto.H;
parameters.PublicKeyAlgorithm = externalCrypto.B;
parameters.DocumentID = documentID;
asyncState = signer.InitiateAsyncSign(parameters, ref targetNode, SBStrUtils.__Global.StrToUTF8(externalCrypto.j()));
}
finally 
{
disposable = parameters; 
Di.L(ref disposable);
parameters = (SBDCSec.TElDCParameters)disposable;
disposable = signatureHandler; 
Di.L(ref disposable);
signatureHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)disposable;
}
}
}
catch (System.Exception error) 
{
fQ.S(error, "Failed to sign data");
}
// Copied here so that it stays available after ReleaseSigner.
signatureValue = SBUtils.__Global.CloneArray(signer.Signature.SignatureValue.Value);
DoAfterSign();
self.O(0, "XMLSigner.AfterSign.XMLSigner", signer);
}
finally 
{
// KeyData is detached from the signer before the key info objects and certificate storage are
// handed to Di.L.
signer.KeyData = null;
disposable = x509Data;
Di.L(ref disposable);
x509Data = (SBXMLSec.TElXMLKeyInfoX509Data)disposable;
disposable = hmacData;
Di.L(ref disposable);
hmacData = (SBXMLSec.TElXMLKeyInfoHMACData)disposable;
disposable = certStorage;
Di.L(ref disposable);
certStorage = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
disposable = sourceDocument;
Di.L(ref disposable);
sourceDocument = (SBXMLCore.TElXMLDOMDocument)disposable;
ReleaseSigner();
// Same condition as the input check above: bytes loaded from a file or stream are cleared, while
// caller-supplied bytes are kept.
if (Di.N(inputFile) ? inputStream != null : true) 
inputBytes = Di.w();
disposable = dataObject;
Di.L(ref disposable);
dataObject = (SBXMLSig.TElXMLObject)disposable;
}
// Runs only when no exception left the block above; it writes the document that was signed or
// replaced.
self.SaveDocument();
return asyncState;
}
protected Boolean IsXMLData() 
{
// dataType can only hold "xml", "data" or "base64" as given, or the default "XML"; see
// SetDataType.
return SBStrUtils.__Global.StringEquals((String)(dataType), "xml", true);
}
/// <summary>
/// Builds the Object for raw data. With base64 data type the bytes are stored as Base64 text,
/// otherwise as UTF-8 decoded text. Its id, MIME type and encoding come from the signer's
/// enveloping settings.
/// </summary>
protected SBXMLSig.TElXMLObject CreateDataObject() 
{
SBXMLSig.TElXMLObject xmlObject = new SBXMLSig.TElXMLObject();
xmlObject.ID = signer.EnvelopingObjectID;
xmlObject.MimeType = signer.EnvelopingObjectMimeType;
xmlObject.Encoding = signer.EnvelopingObjectEncoding;
Byte[] data = inputBytes;
if (SBStrUtils.__Global.StringEquals(dataType, "base64", true)) 
xmlObject.DataList.Add(document.CreateTextNode(SBXMLUtils.__Global.ConvertToBase64String(data))); 
else 
xmlObject.DataList.Add(document.CreateTextNode(SBStrUtils.__Global.UTF8ToStr(data), true));
SBUtils.__Global.ReleaseArray(ref data);
return xmlObject;
}
/// <summary>
/// Moves each node into a new Object: a deep clone goes into DataList, then the original is removed
/// from its parent. For example, three nodes leave their parent and appear in the Object in the
/// same order; an empty set gives an empty Object.
/// </summary>
protected SBXMLSig.TElXMLObject CreateNodesObject(SBXMLCore.TElXMLNodeSet nodes)
{
SBXMLSig.TElXMLObject xmlObject = new SBXMLSig.TElXMLObject();
xmlObject.ID = signer.EnvelopingObjectID;
xmlObject.MimeType = signer.EnvelopingObjectMimeType;
xmlObject.Encoding = signer.EnvelopingObjectEncoding;
int last = nodes.Count - 1;
int index = 0;
if (index <= last) 
{
last++;
do 
{
SBXMLCore.TElXMLDOMNode node = nodes[index];
xmlObject.DataList.Add(node.CloneNode(true));
node.ParentNode.RemoveChild(node);
index++;
} while (index != last);
}
return xmlObject;
}
/// <summary>
/// Remote-sign callback set up by DoSign for external signing; it hands the hash to SignExternally
/// and returns whatever that produces.
/// </summary>
protected void HandleRemoteSign(object sender, Byte[] hash, ref Byte[] signature)
{
XMLSignerImpl self = this;
signature = self.SignExternally(hash);
}
/// <summary>
/// The formatter adjusts the text first. The owner can then change it through a one-element holder,
/// and the value read back replaces text.
/// </summary>
protected void HandleFormatText(object sender, ref string text, Int16 textType, Int32 level, String path)
{
formatter.g(ref text, textType, level, path);
if (owner != null) 
{
string[] textHolder = Di.xf(text);
owner.FireFormatText(textHolder, textType, level, path);
text = Di.xR(textHolder);
}
}
protected void HandleFormatElement(object sender, SBXMLCore.TElXMLDOMElement element, Int32 level, String path, ref String startTagWhitespace, ref String endTagWhitespace)
{
// elementFormat is applied only to top-level (level 1) elements, before the formatter and the
// owner see them.
if (level == 1 && !Di.N(elementFormat)) 
sP.H(element, elementFormat);
formatter.O(element, level, path, ref startTagWhitespace, ref endTagWhitespace);
if (owner != null) 
{
string[] startHolder = Di.xf(startTagWhitespace);
string[] endHolder = Di.xf(endTagWhitespace);
owner.FireFormatElement(startHolder, endHolder, level, path, sP.AN(element));
startTagWhitespace = Di.xR(startHolder);
endTagWhitespace = Di.xR(endHolder);
}
bool hasWhitespace;
// Whitespace is inserted only for a level 1 element with a non-empty start-tag whitespace, and
// only if formatter.g agrees.
if (level == 1) 
{
String whitespace = startTagWhitespace;
int whitespaceLength;
if (whitespace != null) 
whitespaceLength = whitespace.Length; 
else 
{
whitespaceLength = 0;
}
hasWhitespace = whitespaceLength > 0;
}
else 
hasWhitespace = false;
if ((hasWhitespace && formatter.g((Boolean)(!(signer.SignatureType == 2))))) 
{
// For detached signatures, or when formatter.A() is not an element, the whitespace is appended to
// the document itself.
if ((signer.SignatureType != 1) ? !(formatter.A() is SBXMLCore.TElXMLDOMElement) : true) 
element.OwnerDocument.AppendChild(element.OwnerDocument.CreateTextNode(startTagWhitespace)); 
else 
{
if (signer.SignatureType == 4) 
{
// Enveloped: the whitespace goes before a trailing text node that passes the check. Otherwise it
// is appended, followed by a newline and the formatter's level 0 indent.
if (((formatter.A().LastChild != null && formatter.A().LastChild.NodeType == 3) ? Di.N(Di.w(formatter.A().LastChild.NodeValue)) : false)) 
SBXMLUtils.__Global.InsertTextBeforeXMLElement(startTagWhitespace, formatter.A() as SBXMLCore.TElXMLDOMElement, formatter.A().LastChild); 
else 
{
SBXMLUtils.__Global.AddTextToXMLElement(startTagWhitespace, formatter.A() as SBXMLCore.TElXMLDOMElement);
SBXMLUtils.__Global.AddTextToXMLElement("\n" + formatter.P(0), formatter.A() as SBXMLCore.TElXMLDOMElement);
}
}
else 
if (formatter.O() != null) 
SBXMLUtils.__Global.InsertTextBeforeXMLElement(startTagWhitespace, formatter.A() as SBXMLCore.TElXMLDOMElement, formatter.O()); 
else 
SBXMLUtils.__Global.AddTextToXMLElement(startTagWhitespace, formatter.A() as SBXMLCore.TElXMLDOMElement);
}
}
}
/// <summary>
/// Binds user references to their data when the signer resolves them. The reference is located by
/// identity in signer.References; its index selects the matching entry in references.
/// </summary>
protected void HandleResolveReference(object sender, String uri, SBXMLSec.TElXMLReference reference)
{
if (signer == null) 
return;
Int32 referenceIndex = -1;
int last = signer.References.Count - 1;
int index = 0;
if (index <= last) 
{
last++;
do 
{
if (signer.References[index] == reference) 
{
referenceIndex = index;
break;
}
index++;
} while (index != last);
}
// Not found, or beyond the user list (for example the default reference): nothing to do.
if ((referenceIndex >= 0) ? referenceIndex >= references.get_Count() : true) 
return;
if (owner != null) owner.FireResolveReference(uri, referenceIndex);
// Checked again because the owner event runs in between.
if (referenceIndex >= references.get_Count()) return;
sE referenceInfo = references.b(referenceIndex);
// A non-empty Fj() is looked up as an element path with the namespace map and bound as URINode. A
// custom id from FP() is written only if the element has no id yet.
if (!Di.N(referenceInfo.Fj())) 
{
SBXMLCore.TElXMLDOMElement targetElement = sP.H(document, referenceInfo.Fj(), namespaces);
if (targetElement == null) Di.w(39845896, "XML element not found: " + referenceInfo.Fj());
reference.URINode = targetElement;
if ((!Di.N(referenceInfo.FP()) && Di.N(sP.J(targetElement, idAttrName, idAttrNamespaceURI)))) sP.I(targetElement, referenceInfo.FP(), idAttrName, idAttrNamespaceURI);
}
else 
{
Byte[] data = referenceInfo.FC();
int dataLength;
if (data != null) 
dataLength = data.Length; 
else 
{
dataLength = 0;
}
// Without an element, the reference gets a copy of its data bytes, or the empty-data flag when no
// bytes are stored.
if (dataLength > 0) 
reference.URIData = SBUtils.__Global.CloneArray(referenceInfo.FC()); 
else 
if (referenceInfo.cm_.EmptyURIData) reference.EmptyURIData = referenceInfo.cm_.EmptyURIData;
}
}
/// <summary>
/// Produces a signature for the given hash or data through the owner's FireExternalSign event.
/// Without an owner, and on any exception, it returns an empty array.
/// </summary>
protected Byte[] SignExternally(Byte[] data)
{
Byte[] result = default(Byte[]);
if (owner == null) 
{
result = Di.w();
return result;
}
try 
{
string signParams = "";
string hashName = "";
if (signer != null) 
{
hashName = hashAlgorithm;
// InputIsHash is set from ExternalHashCalculation: 0 when it is on, 1 when it is off.
if (signer.RemoteSigningParams.ExternalHashCalculation) 
signParams = "InputIsHash=0"; 
else 
signParams = "InputIsHash=1";
if (signer.RemoteSigningParams.SignatureType == SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1) 
if (SBXMLSec.__Global.IsRSAPSSSignatureMethod(signer.SignatureMethod)) 
{
signParams += ";Scheme=PSS";
SBX509.TElX509Certificate certificate = null;
if (signer.KeyData is SBXMLSec.TElXMLKeyInfoX509Data) 
{
SBXMLSec.TElXMLKeyInfoX509Data keyData = (SBXMLSec.TElXMLKeyInfoX509Data)signer.KeyData;
int certIndex;
// With PSS, the certificate at CertificateIndex (or 0 if it is not positive) is appended through
// ZX.xF. For example, index 2 with three stored certificates picks the third; with two stored it
// stays null.
if (signer.RemoteSigningParams.CertificateIndex > 0) certIndex = signer.RemoteSigningParams.CertificateIndex; else certIndex = 0;
if ((certIndex >= 0 && keyData.CertStorage != null) ? keyData.CertStorage.Count > certIndex : false)
certificate = keyData.CertStorage[certIndex];
}
signParams += ZX.xF(certificate);
}
else 
signParams += ";Scheme=PKCS1";
}
int dataLength;
if (data != null) 
dataLength = data.Length; 
else 
{
dataLength = 0;
}
string encodedData;
// For O() values 3 and 4, both the request data and the reply go through ZX wrappers; for other
// values they are converted directly with Di.
if ((externalCrypto.O() != 3 ? externalCrypto.O() == 4 : true)) 
encodedData = ZX.w(externalCrypto, "", hashName, signParams, Di.Q(data, 0, dataLength)); 
else 
encodedData = Di.Q(data, 0, dataLength);
string[] signatureHolder = Di.xf("");
owner.FireExternalSign("", hashName, signParams, encodedData, signatureHolder);
if ((externalCrypto.O() != 3 ? externalCrypto.O() == 4 : true)) 
result = Di.xS(ZX.E(externalCrypto, Di.xR(signatureHolder))); 
else 
result = Di.xS(Di.xR(signatureHolder));
}
catch (System.Exception ) 
{
result = Di.w();
}
return result;
}
/// <summary>
/// Loads the XML document from inputFile, else from inputStream, else from a stream built over
/// inputBytes. Only that internally built stream is passed to Di.L. Notifications are sent before
/// and after the load.
/// </summary>
protected void LoadDocument()
{
XMLSignerImpl self = this;
try 
{
self.O(0, "XMLSigner.BeforeOpenDocument.XMLDocument", document);
if (!Di.N(inputFile)) 
document.LoadFromFile(inputFile, encoding, preserveWhitespace); 
else 
{
System.IO.Stream stream;
if (inputStream == null) 
stream = fQ.r(inputBytes); 
else 
stream = inputStream;
try 
{
document.LoadFromStream(stream, encoding, preserveWhitespace);
}
finally 
{
if (stream != inputStream) 
{
object disposable = stream;
Di.L(ref disposable);
stream = (System.IO.Stream)disposable;
}
}
}
self.O(0, "XMLSigner.AfterLoadDocument.XMLDocument", document);
if (postProcessDocument) 
sP.Aq(document);
}
catch (System.Exception error) 
{
fQ.S(error, "Failed to load the file");
}
}
/// <summary>
/// Saves the document to outputFile, else to outputStream, else to a temporary memory stream whose
/// contents become outputBytes. WriteBOM is applied first.
/// </summary>
protected void SaveDocument()
{
XMLSignerImpl self = this;
try 
{
document.WriteBOM = writeBOM;
self.O(0, "XMLSigner.BeforeSaveDocument.XMLDocument", document);
if (!Di.N(outputFile)) 
document.SaveToFile(outputFile, 0, encoding); 
else 
{
System.IO.Stream stream;
if (outputStream == null) 
stream = new System.IO.MemoryStream(); 
else 
stream = outputStream;
try 
{
document.SaveToStream(stream, 0, encoding);
if (outputStream == null) outputBytes = fQ.K(stream);
}
finally 
{
if (stream != outputStream) 
{
object disposable = stream;
Di.L(ref disposable);
stream = (System.IO.Stream)disposable;
}
}
}
}
catch (System.Exception error) 
{
fQ.S(error, "Failed to save the file");
}
}
protected virtual void AssignOwner(object ownerObject)
{
// Any other owner type leaves owner null, which turns off all owner events.
if (ownerObject is vXs) owner = (vXs)ownerObject;
}
/// <summary>
/// Creates a new signer from the current settings and hooks the three handlers. The inclusive
/// prefix list is passed only for canonicalization methods 3 and 4.
/// </summary>
protected virtual SBXMLSig.TElXMLSigner CreateSigner()
{
SBXMLSig.TElXMLSigner newSigner = new SBXMLSig.TElXMLSigner(null);
newSigner.SignatureType = signatureType;
newSigner.CanonicalizationMethod = canonicalizationMethod;
if ((canonicalizationMethod != 3 ? canonicalizationMethod == 4 : true)) 
newSigner.InclusiveNamespacesPrefixList = inclusiveNamespacesPrefixList;
newSigner.IncludeKey = includeKey;
newSigner.KeyName = keyName;
newSigner.EnvelopingObjectID = envelopingObjectID;
newSigner.EnvelopingObjectEncoding = envelopingObjectEncoding;
newSigner.EnvelopingObjectMimeType = envelopingObjectMimeType;
newSigner.SignatureCompliance = signatureCompliance;
newSigner.OnFormatText += this.HandleFormatText;
newSigner.OnFormatElement += HandleFormatElement;
newSigner.OnResolveReference += this.HandleResolveReference;
return newSigner;
}
protected virtual void DoAfterGenerateSignature()
 { }
protected virtual SBXMLCore.TElXMLDOMElement FindTargetElement(SBXMLCore.TElXMLDOMDocument xmlDocument, String path, si namespaceMap) 
{
return sP.H(xmlDocument, path, namespaceMap);
}
protected virtual void DoPrepareSignature()
 { }
protected virtual void DoBeforeSign()
 { }
protected virtual void DoAfterSign()
 { }
protected virtual void ReleaseSigner()
{
object disposable = signer;
Di.L(ref disposable);
signer = (SBXMLSig.TElXMLSigner)disposable;
}
public String GetInputFile() 
{
return inputFile;
}
public void SetInputFile(String value) 
{
inputFile = value;
}
public String GetOutputFile() 
{
return outputFile;
}
public void SetOutputFile(String value) 
{
outputFile = value;
}
public System.IO.Stream GetInputStream() 
{
return inputStream;
}
public void SetInputStream(System.IO.Stream value) 
{
inputStream = value;
}
public System.IO.Stream GetOutputStream() 
{
return outputStream;
}
public void SetOutputStream(System.IO.Stream value) 
{
outputStream = value;
}
public Byte[] GetInputBytes() 
{
return inputBytes;
}
public void SetInputBytes(Byte[] value) 
{
inputBytes = Di.xE(value);
}
public Byte[] GetOutputBytes() 
{
return outputBytes;
}
public String GetEncoding() 
{
return encoding;
}
public void SetEncoding(String value) 
{
encoding = value;
}
public String GetXMLElement() 
{
return xmlElement;
}
public void SetXMLElement(String value) 
{
xmlElement = value;
}
public si GetNamespaces() 
{
return namespacesRef;
}
/// <summary>
/// The value is copied into the owned map and namespacesRef points at that copy. null clears the
/// map and makes the getter return null. Assigning the current value does nothing.
/// </summary>
public void SetNamespaces(si value) 
{
if (value != namespacesRef) 
if (value != null) 
{
namespaces.tW(value);
namespacesRef = namespaces;
}
else 
{
namespaces.Clear();
namespacesRef = null;
}
}
public Int32 GetSignatureType() 
{
return sP.E(signatureType);
}
public void SetSignatureType([DX("XMLSignatureType")] Int32 value) 
{
signatureType = sP.N(value);
}
public mA GetSigningCertificate() 
{
return signingCertificate;
}
/// <summary>
/// The previous certificate is passed to Di.L. A non-null value is cloned into a new mA, so later
/// changes to the caller's object are not seen.
/// </summary>
public void SetSigningCertificate(mA value)
{
object disposable = signingCertificate;
Di.L(ref disposable);
signingCertificate = (mA)disposable;
if (value != null) 
{
signingCertificate = new mA();
value.at_.Clone(signingCertificate.at_, true);
}
}
public lX GetSigningChain() 
{
return signingChainRef;
}
/// <summary>
/// Same copy-or-clear pattern as SetNamespaces.
/// </summary>
public void SetSigningChain(lX value)
{
if (value != signingChainRef) 
if (value != null) 
{
signingChain.tW(value);
signingChainRef = signingChain;
}
else 
{
signingChain.Clear();
signingChainRef = null;
}
}
public Int32 GetCanonicalizationMethod() 
{
return sP.F(canonicalizationMethod);
}
public void SetCanonicalizationMethod([DX("XMLCanonicalizationMethod")] Int32 value) 
{
canonicalizationMethod = sP.c(value);
}
public String GetHashAlgorithm() 
{
return hashAlgorithm;
}
/// <summary>
/// An empty value resets to SHA256. Any other name is kept only if it converts to a digest method;
/// otherwise Di.w receives the error and the old value stays.
/// </summary>
public void SetHashAlgorithm(String value)
{
try 
{
if (Di.N(value)) 
hashAlgorithm = "SHA256"; 
else 
{
SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZX.xu(value));
hashAlgorithm = value;
}
}
catch (System.Exception ) 
{
Di.w(1048580, "Unsupported hash algorithm");
}
}
public Boolean GetUsePSS() 
{
return usePSS;
}
public void SetUsePSS(Boolean value) 
{
usePSS = value;
}
public sg GetReferences() 
{
return referencesRef;
}
/// <summary>
/// Same copy-or-clear pattern as SetNamespaces. The getter returns null after a null assignment
/// even though the owned list still exists.
/// </summary>
public void SetReferences(sg value)
{
if (value != referencesRef) 
if (value != null) 
{
references.tW(value);
referencesRef = references;
}
else 
{
references.Clear();
referencesRef = null;
}
}
public Zc GetExternalCrypto() 
{
return externalCrypto;
}
public Boolean GetIncludeKey() 
{
return includeKey;
}
public void SetIncludeKey(Boolean value) 
{
includeKey = value;
}
public Boolean GetIncludeKeyValue() 
{
return includeKeyValue;
}
public void SetIncludeKeyValue(Boolean value) {
includeKeyValue = value;
}
public String GetIncludeDataParams() 
{
return sP.AG(includeDataParams);
}
public void SetIncludeDataParams(String value) 
{
includeDataParams = sP.P(value, includeDataParams);
}
public String GetKeyName() 
{
return keyName;
}
public void SetKeyName(String value) 
{
keyName = value;
}
public String GetEnvelopingObjectID() 
{
return envelopingObjectID;
}
public void SetEnvelopingObjectID(String value) 
{
envelopingObjectID = value;
}
public String GetEnvelopingObjectEncoding() 
{
return envelopingObjectEncoding;
}
public void SetEnvelopingObjectEncoding(String value) 
{
envelopingObjectEncoding = value;
}
public String GetEnvelopingObjectMimeType() 
{
return envelopingObjectMimeType;
}
public void SetEnvelopingObjectMimeType(String value) 
{
envelopingObjectMimeType = value;
}
public String GetDataURI() 
{
return dataURI;
}
public void SetDataURI(String value) 
{
dataURI = value;
}
/// <summary>
/// Unknown stored values are reported as "XML-DSig", the same as 0.
/// </summary>
public String GetSignatureCompliance() 
{
switch (signatureCompliance) {
case 1: 
return "EBICS";
case 2: 
return "EBICS_H3";
case 3: 
return "EBICS_H4";
case 4: 
return "EBICS_H5";
case 0: 
return "XML-DSig";
default: 
return "XML-DSig";
}
}
/// <summary>
/// The prefix is switched only between "ds" and "#auto" and custom prefixes are kept. For example,
/// the default "ds" with "EBICS_H4" gives 3 and "#auto", and setting "XML-DSig" afterwards turns
/// "#auto" back into "ds".
/// </summary>
public void SetSignatureCompliance(String value) 
{
if (SBStrUtils.__Global.StringIsEmpty(value) || SBStrUtils.__Global.StringEquals(value, "XML-DSig", true))
{
signatureCompliance = 0;
if (SBStrUtils.__Global.StringEquals(signaturePrefix, "#auto")) 
signaturePrefix = "ds";
}
else 
if (SBStrUtils.__Global.StringEquals(value, "EBICS", true))
{
signatureCompliance = 1;
if (SBStrUtils.__Global.StringEquals(signaturePrefix, "ds")) 
signaturePrefix = "#auto";
}
else 
if (SBStrUtils.__Global.StringEquals(value, "EBICS_H3", true))
{
signatureCompliance = 2;
if (SBStrUtils.__Global.StringEquals(signaturePrefix, "ds")) 
signaturePrefix = "#auto";
}
else 
if (SBStrUtils.__Global.StringEquals(value, "EBICS_H4", true))
{
signatureCompliance = 3;
if (SBStrUtils.__Global.StringEquals(signaturePrefix, "ds")) 
signaturePrefix = "#auto";
}
else 
if (SBStrUtils.__Global.StringEquals(value, "EBICS_H5", true))
{
signatureCompliance = 4;
if (SBStrUtils.__Global.StringEquals(signaturePrefix, "ds")) 
signaturePrefix = "#auto";
}
else 
Di.w(1048580, "Unsupported signature compliance");
}
public String GetSignatureID() 
{
return signatureID;
}
public void SetSignatureID(String value) {
signatureID = value;
}
public String GetSignedInfoID() 
{
return signedInfoID;
}
public void SetSignedInfoID(String value) 
{
signedInfoID = value;
}
public String GetSignatureValueID() 
{
return signatureValueID;
}
public void SetSignatureValueID(String value) 
{
signatureValueID = value;
}
public String GetKeyInfoID() 
{
return keyInfoID;
}
public void SetKeyInfoID(String value) 
{
keyInfoID = value;
}
public String GetSignaturePrefix() 
{
return signaturePrefix;
}
public void SetSignaturePrefix(String value) 
{
signaturePrefix = value;
}
public String GetInclusiveNamespacesPrefixList() 
{
return inclusiveNamespacesPrefixList;
}
public void SetInclusiveNamespacesPrefixList(String value) 
{
inclusiveNamespacesPrefixList = value;
}
public String GetIDAttrName() 
{
return idAttrName;
}
public void SetIDAttrName(String value) 
{
idAttrName = value;
}
public String GetIDAttrNamespaceURI() 
{
return idAttrNamespaceURI;
}
public void SetIDAttrNamespaceURI(String value) 
{
idAttrNamespaceURI = value;
}
public String GetDataType() 
{
return dataType;
}
/// <summary>
/// The accepted values are stored with the caller's casing; anything else falls back to "XML". For
/// example, "Base64" is kept and "json" becomes "XML".
/// </summary>
public void SetDataType(String value)
{
if (SBStrUtils.__Global.StringEquals(value, "xml", true)) 
dataType = value; 
else 
if (SBStrUtils.__Global.StringEquals(value, "data", true)) 
dataType = value; 
else 
if (SBStrUtils.__Global.StringEquals(value, "base64", true)) 
dataType = value; 
else 
dataType = "XML";
}
public Boolean GetWriteBOM() 
{
return writeBOM;
}
public void SetWriteBOM(Boolean value) 
{
writeBOM = value;
}
public String GetTag() 
{
return tag;
}
public void SetTag(String value) 
{
tag = value;
}
/// <summary>
/// Defaults: enveloped type 4, canonicalization method 1, SHA256, HMAC off, hmacOutputLength unset
/// (-1), and prefixes "ds" and "ec". The three collections start as owned instances with their Ref
/// fields pointing at them.
/// </summary>
public XMLSignerImpl(object ownerObject, object context) : base(ownerObject, context)
{
AssignOwner(ownerObject);
inputFile = "";
outputFile = "";
inputStream = null;
outputStream = null;
dataType = "XML";
inputBytes = Di.w();
outputBytes = Di.w();
encoding = "";
writeBOM = true;
preserveWhitespace = true;
postProcessDocument = false;
tag = "";
signingCertificate = null;
signingChain = new lX();
signingChainRef = signingChain;
references = new sg();
referencesRef = references;
xmlElement = "";
namespaces = new si();
namespacesRef = namespaces;
signatureType = 4;
canonicalizationMethod = 1;
inclusiveNamespacesPrefixList = Di.q();
hashAlgorithm = "SHA256";
hmacKey = Di.w();
hmacOutputLength = -1;
useHMAC = false;
usePSS = false;
includeKey = true;
includeKeyValue = true;
includeDataParams = 13;
keyName = "";
signatureCompliance = 0;
envelopingObjectID = "";
envelopingObjectEncoding = "";
envelopingObjectMimeType = "";
dataURI = "";
signatureID = "";
signedInfoID = "";
signatureValueID = "";
keyInfoID = "";
elementFormat = "";
signaturePrefix = "ds";
canonicalizationPrefix = "ec";
idAttrName = "";
idAttrNamespaceURI = "";
signatureValue = Di.w();
formatter = new sT();
customObjects = new sl();
document = new SBXMLCore.TElXMLDOMDocument();
externalCrypto = new Zc();
signer = null;
documentID = "";
AZ.D().x();
}
/// <summary>
/// Passes each owned object to Di.L before base.oh.
/// </summary>
public override void oh()
{
object disposable = externalCrypto;
Di.L(ref disposable);
externalCrypto = (Zc)disposable;
disposable = signingChain;
Di.L(ref disposable);
signingChain = (lX)disposable;
disposable = signingCertificate;
Di.L(ref disposable);
signingCertificate = (mA)disposable;
disposable = document;
Di.L(ref disposable);
document = (SBXMLCore.TElXMLDOMDocument)disposable;
disposable = namespaces;
Di.L(ref disposable);
namespaces = (si)disposable;
disposable = references;
Di.L(ref disposable);
references = (sg)disposable;
disposable = formatter;
Di.L(ref disposable);
formatter = (sT)disposable;
disposable = customObjects;
Di.L(ref disposable);
customObjects = (sl)disposable;
base.oh();
}
/// <summary>
/// Captures the current hash algorithm, canonicalization prefix and method, so changing these later
/// does not affect references that were already added. Returns the result of references.L.
/// </summary>
[fZ("AddReference")]
public Int32 AddReference(String targetElement, String customID, Boolean autoGenerateID) 
{
XMLSignerImpl self = this;
sE reference = new sE();
reference.Rt(hashAlgorithm);
reference.Rv(canonicalizationPrefix);
reference.cl_ = self.CanonicalizationMethod;
reference.RI(targetElement);
reference.RL(customID);
reference.Rk(autoGenerateID);
return references.L(reference);
}
/// <summary>
/// Unlike AddReference, this sets no canonicalization method on the entry.
/// </summary>
[fZ("AddDataReference")]
public Int32 AddDataReference(String uri, Byte[] data)
{
sE reference = new sE();
reference.Rt(hashAlgorithm);
reference.Rv(canonicalizationPrefix);
reference.RQ(uri);
reference.Re(data);
return references.L(reference);
}
/// <summary>
/// DT exceptions pass through unchanged; any other failure goes to fQ.S.
/// </summary>
[fZ("Sign")]
public void Sign() 
{
XMLSignerImpl self = this;
try 
{
self.DoSign(false, false);
}
catch (DT) 
{
throw;
}
catch (System.Exception error) 
{
fQ.S(error, "Failed to sign data");
}
}
[fZ("SignExternal")]
public void SignExternal() 
{
XMLSignerImpl self = this;
try 
{
self.DoSign(true, false);
}
catch (DT) 
{
throw;
}
catch (System.Exception error) 
{
fQ.S(error, "Failed to sign data");
}
}
/// <summary>
/// Runs DoSign in async mode and serializes the returned state to a UTF-8 string, as JSON when
/// externalCrypto.O() is 4 and as XML otherwise.
/// </summary>
[fZ("SignAsyncBegin")]
public String SignAsyncBegin() 
{
XMLSignerImpl self = this;
SBDC.TElDCAsyncState state;
System.IO.MemoryStream stream;
string result = default(string);
try 
{
state = null;
object disposable = default(object);
try 
{
state = self.DoSign(false, true);
stream = new System.IO.MemoryStream();
try 
{
if (externalCrypto.O() == 4) 
state.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding()); 
else 
state.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
}
finally 
{
disposable = stream; 
Di.L(ref disposable);
stream = (System.IO.MemoryStream)disposable;
}
}
finally 
{
disposable = state; 
Di.L(ref disposable);
state = (SBDC.TElDCAsyncState)disposable;
}
}
catch (DT) 
{
throw;
}
catch (System.Exception error) 
{
fQ.S(error, "Failed to sign data");
}
return result;
}
/// <summary>
/// Completes a signature started by SignAsyncBegin. The same document must be supplied again, and
/// only the xml data type is accepted.
/// </summary>
[fZ("SignAsyncEnd")]
public void SignAsyncEnd(String asyncReply) 
{
XMLSignerImpl self = this;
bool noInput;
// With neither a file nor a stream, empty inputBytes means there is no input.
if (!Di.N(inputFile) ? false : inputStream == null) 
{
Byte[] data = inputBytes;
int dataLength;
if (data != null) 
dataLength = data.Length; 
else 
{
dataLength = 0;
}
noInput = dataLength == 0;
}
else 
noInput = false;
if (noInput) Di.w(1048578, "Neither input filename nor an input stream have been provided");
if (Di.N(inputFile) ? false : !(inputStream == null)) Di.w(1048578, "Either input filename or input stream should be specified, but not both");
if (!SBStrUtils.__Global.StringEquals(dataType, "xml", true)) Di.w(1048578, "Either input filename or input stream should be specified, but not both");
if (Di.N(inputFile) ? false : !System.IO.File.Exists(inputFile)) Di.w(39845889, "The input file does not exist");
if (Di.N(outputFile) ? false : !(outputStream == null)) Di.w(1048578, "Either output filename or output stream should be specified, but not both");
signatureValue = Di.w();
outputBytes = Di.w();
try 
{
self.LoadDocument();
signer = CreateSigner();
SBCustomCertStorage.TElMemoryCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
// The reply is parsed with documentID, using the JSON format when externalCrypto.O() is 4,
// matching SignAsyncBegin.
SBDC.TElDCAsyncState state = ZO.m(asyncReply, documentID, externalCrypto.O() == 4);
try 
{
// Key info is rebuilt from the certificate and chain so the completed signature carries them.
if (signingCertificate != null && signingCertificate.at_ != null) 
certStorage.Add(signingCertificate.at_, true);
lm.m(signingChain, certStorage, false);
if (certStorage.Count > 0) 
{
x509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false);
x509Data.IncludeKeyValue = includeKeyValue;
x509Data.IncludeDataParams = includeDataParams;
x509Data.CertStorage = certStorage;
signer.KeyData = x509Data;
}
self.O(0, "XMLSigner.BeforeCompleteAsyncSign.XMLSigner", signer);
signer.CompleteAsyncSign(document, state);
signatureValue = SBUtils.__Global.CloneArray(signer.Signature.SignatureValue.Value);
self.SaveDocument();
}
finally 
{
object disposable = state; 
Di.L(ref disposable);
state = (SBDC.TElDCAsyncState)disposable;
disposable = certStorage; 
Di.L(ref disposable);
certStorage = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
disposable = x509Data; 
Di.L(ref disposable);
x509Data = (SBXMLSec.TElXMLKeyInfoX509Data)disposable;
ReleaseSigner();
}
}
catch (DT) 
{
throw;
}
catch (System.Exception error) 
{
fQ.S(error, "Operation failed");
}
}
/// <summary>
/// Parses the async reply the same way as SignAsyncEnd and returns its additional data decoded as
/// UTF-8.
/// </summary>
[fZ("ExtractAsyncData")]
public String ExtractAsyncData(String asyncReply) 
{
XMLSignerImpl self = this;
SBDC.TElDCAsyncState state;
Byte[] data;
string result = default(string);
try 
{
state = ZO.m(asyncReply, documentID, externalCrypto.O() == 4);
try 
{
self.O(0, "XMLSigner.BeforeExtractAsyncData.AsyncState", state);
data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
result = SBStrUtils.__Global.UTF8ToStr(data);
}
finally 
{
object disposable = state; 
Di.L(ref disposable);
state = (SBDC.TElDCAsyncState)disposable;
}
}
catch (DT) 
{
throw;
}
catch (System.Exception error) 
{
fQ.S(error, "Operation failed");
}
return result;
}
/// <summary>
/// Property wrappers from here on delegate to the Get/Set pairs, so any validation in the setters
/// also applies here.
/// </summary>
[Dv]
protected Boolean IncludeKey
{
get 
{
XMLSignerImpl self = this;
return self.GetIncludeKey();
}
set 
{
XMLSignerImpl self = this;
self.SetIncludeKey(value);
}
}
[Dv]
protected Boolean IncludeKeyValue
{
get 
{
XMLSignerImpl self = this;
return self.GetIncludeKeyValue();
}
set 
{
XMLSignerImpl self = this;
self.SetIncludeKeyValue(value);
}
}
[Dv]
protected String IncludeDataParams
{
get 
{
XMLSignerImpl self = this;
return self.GetIncludeDataParams();
}
set 
{
XMLSignerImpl self = this;
self.SetIncludeDataParams(value);
}
}
[Dv]
protected String KeyName
{
get 
{
XMLSignerImpl self = this;
return self.GetKeyName();
}
set 
{
XMLSignerImpl self = this;
self.SetKeyName(value);
}
}
[Dv]
protected String EnvelopingObjectID
{
get 
{
XMLSignerImpl self = this;
return self.GetEnvelopingObjectID();
}
set 
{
XMLSignerImpl self = this;
self.SetEnvelopingObjectID(value);
}
}
[Dv]
protected String EnvelopingObjectEncoding
{
get 
{
XMLSignerImpl self = this;
return self.GetEnvelopingObjectEncoding();
}
set 
{
XMLSignerImpl self = this;
self.SetEnvelopingObjectEncoding(value);
}
}
[Dv]
protected String EnvelopingObjectMimeType
{
get 
{
XMLSignerImpl self = this;
return self.GetEnvelopingObjectMimeType();
}
set 
{
XMLSignerImpl self = this;
self.SetEnvelopingObjectMimeType(value);
}
}
[Dv]
protected String DataURI
{
get 
{
XMLSignerImpl self = this;
return self.GetDataURI();
}
set 
{
XMLSignerImpl self = this;
self.SetDataURI(value);
}
}
[Dv]
protected String SignatureCompliance
{
get 
{
XMLSignerImpl self = this;
return self.GetSignatureCompliance();
}
set 
{
XMLSignerImpl self = this;
self.SetSignatureCompliance(value);
}
}
[Dv]
protected String SignatureID
{
get 
{
XMLSignerImpl self = this;
return self.GetSignatureID();
}
set 
{
XMLSignerImpl self = this;
self.SetSignatureID(value);
}
}
[Dv]
protected String SignedInfoID
{
get 
{
XMLSignerImpl self = this;
return self.GetSignedInfoID();
}
set 
{
XMLSignerImpl self = this;
self.SetSignedInfoID(value);
}
}
[Dv]
protected String SignatureValueID
{
get 
{
XMLSignerImpl self = this;
return self.GetSignatureValueID();
}
set 
{
XMLSignerImpl self = this;
self.SetSignatureValueID(value);
}
}
[Dv]
protected String KeyInfoID
{
get 
{
XMLSignerImpl self = this;
return self.GetKeyInfoID();
}
set 
{
XMLSignerImpl self = this;
self.SetKeyInfoID(value);
}
}
[Dv]
protected String SignaturePrefix
{
get 
{
XMLSignerImpl self = this;
return self.GetSignaturePrefix();
}
set 
{
XMLSignerImpl self = this;
self.SetSignaturePrefix(value);
}
}

[Dv]
protected String InclusiveNamespacesPrefixList
{
get 
{
XMLSignerImpl self = this;
return self.GetInclusiveNamespacesPrefixList();
}
set 
{
XMLSignerImpl self = this;
self.SetInclusiveNamespacesPrefixList(value);
}
}
[Dv]
protected String IDAttrName
{
get 
{
XMLSignerImpl self = this;
return self.GetIDAttrName();
}
set 
{
XMLSignerImpl self = this;
self.SetIDAttrName(value);
}
}
[Dv]
protected String IDAttrNamespaceURI
{
get 
{
XMLSignerImpl self = this;
return self.GetIDAttrNamespaceURI();
}
set 
{
XMLSignerImpl self = this;
self.SetIDAttrNamespaceURI(value);
}
}
[Dv]
protected String DataType
{
get 
{
XMLSignerImpl self = this;
return self.GetDataType();
}
set 
{
XMLSignerImpl self = this;
self.SetDataType(value);
}
}
[Dv]
protected Boolean WriteBOM
{
get 
{
XMLSignerImpl self = this;
return self.GetWriteBOM();
}
set 
{
XMLSignerImpl self = this;
self.SetWriteBOM(value);
}
}
[Dv]
protected String Tag
{
get 
{
XMLSignerImpl self = this;
return self.GetTag();
}
set 
{
XMLSignerImpl self = this;
self.SetTag(value);
}
}
[DX("XMLSignatureType")]
public Int32 SignatureType
{
get 
{
XMLSignerImpl self = this;
return self.GetSignatureType();
}
set 
{
XMLSignerImpl self = this;
self.SetSignatureType(value);
}
}
[DX("XMLCanonicalizationMethod")]
public Int32 CanonicalizationMethod
{
get 
{
XMLSignerImpl self = this;
return self.GetCanonicalizationMethod();
}
set 
{
XMLSignerImpl self = this;
self.SetCanonicalizationMethod(value);
}
}
public Boolean UsePSS
{
get 
{
XMLSignerImpl self = this;
return self.GetUsePSS();
}
set 
{
XMLSignerImpl self = this;
self.SetUsePSS(value);
}
}
public Zc ExternalCrypto
{
get 
{
XMLSignerImpl self = this;
return self.GetExternalCrypto();
}
}
/// <summary>
/// Returns the shared class descriptor instead of creating a new one.
/// </summary>
public override Dr.Az oB()
{
return XMLSignerImpl.XMLSignerImplClass.Instance;
}
/// <summary>
/// Describes and creates XMLSignerImpl instances; the single instance is built in the static
/// constructor.
/// </summary>
public class XMLSignerImplClass:fl.Ay
{
internal static readonly XMLSignerImpl.XMLSignerImplClass Instance;
public XMLSignerImplClass() 
{}
public override System.Type oR() 
{
return typeof(XMLSignerImpl);
}
static XMLSignerImplClass() 
{
Instance = new XMLSignerImpl.XMLSignerImplClass();
}
/// <summary>
/// Creates a new signer, passing the owner and context on to the constructor.
/// </summary>
public override object C(object ownerObject, object context) 
{
return new XMLSignerImpl(ownerObject, context);
}
public override void on() 
{
base.on();
}
public override void ov() 
{
base.ov();
}
}
}
}
