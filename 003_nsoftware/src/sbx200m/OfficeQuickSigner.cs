/*
 * Signs Office documents of four container kinds: binary, OpenXML, OpenXPS and OpenDocument. It
 * picks an office signature handler for whichever kind the loaded TElOfficeDocument exposes. Tx,
 * TI and Tr all go through DoSign, which validates the inputs and calls LoadDocument to read the
 * source into dou (in memory or through a temp file) and open dot. DoSign then configures and runs
 * the handler and calls CloseDocument, which saves through FinalizeOutput only when signing
 * succeeded. Tr starts an async signature and returns its serialized state; Bf later reloads the
 * document holding that pending signature and completes it from the reply, while Bm only extracts
 * data from a reply. In external mode HandlePrepareSignature hooks each XML signer so the
 * signature value comes from ExternalSign and the owner's FireExternalSign callback, and Wh and R
 * map textual setting names onto the same fields the accessors use.
 */
using System;
namespace sbx200m{[lO("OfficeQuickSigner",4359,"")]public class WDk:WDQ{protected WDC owner;protected string tempFileName;
/// <summary>
/// outputFile and outputStream are alternative destinations, and DoSign and Bf reject setting both.
/// outputBytes is reset at every DoSign and replaced only by FinalizeOutput when the document is
/// saved, so after a failed run r() returns the value from lj.g(). chainStorage is built once in
/// the constructor; signingChain either refers to it or is null.
/// </summary>
protected string outputFile;protected System.IO.Stream outputStream;protected byte[] outputBytes;protected kQ signingCertificate;protected kk chainStorage;protected kk signingChain;protected int signatureType;protected
 string hashAlgorithm;protected bool signWholeDocument;protected bool signSignatureOrigin;protected bool signCoreProperties;protected SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 signatureInfo;
/// <summary>
/// A signatureId of "#auto" leaves the handler's own ID in place; any other value is written to
/// OpenXML and OpenDocument handlers. A signatureLineIndex of -1 means no signature line is bound.
/// asyncDocumentId feeds both the DC parameters in DoSign and the reply parsing in Bf and Bm.
/// </summary>
protected string signatureId;protected int signatureLineIndex;protected System.DateTime expireTime;protected System.DateTime signTime;protected string asyncDocumentId;protected Zp externalCrypto;
/// <summary>
/// externalSigning is written at the start of each DoSign and read later by HandlePrepareSignature,
/// which the XML handlers call while signing. MC keeps the component as owner only when it is a
/// WDC; otherwise owner stays null and ExternalSign returns lj.g(). asyncState is assigned only in
/// the asyncMode branches, so synchronous runs of DoSign return null.
/// </summary>
protected bool externalSigning;protected virtual void MC(object component){if(component is WDC)owner=(WDC)component;}protected SBDC.TElDCAsyncState DoSign(bool external,bool asyncMode){WDk self=this;
// At least one input source is required. dov is used as a path (it is passed to File.Exists), dox
// as a stream, and dow as an array that counts only when it is non-empty.
SBDC.TElDCAsyncState asyncState=null;this.externalSigning=external;if(lj.MA(dov)&&dox==null&&(dow==null||((System.Array)dow).Length==0))lj.H(1048578,"Neither input filename nor an input stream have been provided");
// Only the dov/dox pair is rejected together. If dov and dow are both set, LoadDocument reads dov
// and does not use dow.
if(!lj.MA(dov)&&!(dox==null))lj.H(1048578,"Either input filename or input stream should be specified, but not both");if(!lj.MA(dov)&&
!System.IO.File.Exists(dov))lj.H(24117249,"The input file does not exist");if(!lj.MA(outputFile)&&!(outputStream==null))lj.H(1048578,"Either output filename or output stream should be specified, but not both");
// The certificate and private-key checks apply only to plain synchronous signing; in external and
// async modes the signature value comes from ExternalSign or from the async reply, so no local key
// is needed. Resetting outputBytes here keeps a previous result from surviving a failed run.
if(!this.externalSigning&&!asyncMode){if(signingCertificate==null||signingCertificate.L==null)lj.H(1048578,"No signing certificate is provided");if(!signingCertificate.L.PrivateKeyExists)lj.H(1048581,"The certificate does not have an associated private key");}this.outputBytes=lj.g();
// success turns true only as the last step of the inner try, and CloseDocument(success) in the
// finally saves output only then. LoadDocument runs before the try, so a load failure skips that
// finally. On open and signability failures, LoadDocument releases dot and calls
// FinalizeOutput(false) itself.
bool success=false;SBDCSec.TElDCClientPSKRequestSignatureHandler pskHandler=null;SBDCSec.TElDCParameters dcParams=null;self.LoadDocument();SBCustomCertStorage.TElMemoryCertStorage certStorage=new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)
null);try{if(!self.IsSignatureTypeCompatible())lj.H(1048578,"Selected signature type cannot be used with the document format");if(asyncMode){SBDC.TSBDCAsyncSignMethod signMethod=SBDC.TSBDCAsyncSignMethod.asmPKCS1;
// Only an externalCrypto.U() value of 0 is accepted, and it maps to PKCS#1 async signing. Any
// other value stops with the unsupported-method error before the PSK handler or DC parameters are
// built.
if(externalCrypto.U()==0)signMethod=SBDC.TSBDCAsyncSignMethod.asmPKCS1;else lj.H(1048578,"Unsupported async sign method");pskHandler=new SBDCSec.TElDCClientPSKRequestSignatureHandler();
// The neocps parameter is added only for a non-empty dcr string, because null and "" both yield a
// length of 0. The PSK key ID and secret come from externalCrypto and sign the authenticated
// requests.
dcParams=new SBDCSec.TElDCParameters();string cpsValue=externalCrypto.dcr;int cpsLength;if(cpsValue!=null)cpsLength=cpsValue.Length;else{cpsLength=0;}if(cpsLength>0)dcParams.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"),
SBStrUtils.__Global.StrToUTF8(externalCrypto.dcr),0);pskHandler.KeyID=externalCrypto.c();pskHandler.KeySecret=externalCrypto.b();dcParams.AsyncSignMethod=signMethod;dcParams.RequestedCertificates=SBDC.TSBDCRequestedCertificatesOption.rcoChain;
// The inner try refills certStorage with the signing certificate, when present, and then calls
// RD.a with chainStorage. For binary documents, signatureType 1 selects the CryptoAPI handler,
// which rejects external mode; every other type, including 0, uses the binary XML handler.
dcParams.SecurityParameters.SignatureHandler=pskHandler;dcParams.SecurityParameters.UseAuthenticatedRequests=true;dcParams.SecurityParameters.HashAlgorithm=externalCrypto.T;dcParams.PublicKeyAlgorithm=
externalCrypto.H;dcParams.DocumentID=asyncDocumentId;}try{certStorage.Clear();if(!(signingCertificate==null)&&signingCertificate.L!=null)certStorage.Add((SBX509.TElX509Certificate)signingCertificate.L,true);RD.a(chainStorage,certStorage,false);if(dot.BinaryDocument!=null)switch(signatureType)
{case 1:{if(this.externalSigning)lj.H(1048578,"The operation is not supported for this signature type");SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler cryptoApiHandler=
new SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler((SBBaseClasses.TSBComponentBase)null);dot.AddSignature((SBOffice.TElOfficeCustomSignatureHandler)
cryptoApiHandler,true);cryptoApiHandler.SignTime=signTime;cryptoApiHandler.ExpireTime=expireTime;cryptoApiHandler.Certificate=signingCertificate.L;RD.a(chainStorage,cryptoApiHandler.IntermediateCertificatesStorage,false);self.E(0,"OfficeSigner.BeforeSign.OfficeDocument",
dot);self.E(0,"OfficeSigner.BeforeSign.OfficeBinaryCryptoAPISignatureHandler",cryptoApiHandler);if(asyncMode)asyncState=cryptoApiHandler.InitiateAsyncSign(dcParams,SBStrUtils.__Global.StrToUTF8(externalCrypto.z()));else
 cryptoApiHandler.Sign();break;}default:{SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler=new SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler((SBBaseClasses.TSBComponentBase)
null);dot.AddSignature((SBOffice.TElOfficeCustomSignatureHandler)binaryXmlHandler,true);binaryXmlHandler.OnPrepareSignature+=new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(
HandlePrepareSignature);binaryXmlHandler.DigestMethod=SBXMLSec.__Global.HashAlgorithmToDigestMethod(Zk.Dh(hashAlgorithm));self.ApplySignatureInfo(binaryXmlHandler.SignatureInfoV1);binaryXmlHandler.OwnXAdESProcessor=true;binaryXmlHandler.XAdESProcessor=this.Dk();
// When certStorage holds exactly one certificate, the handler gets that single certificate:
// certStorage[0] in async mode, signingCertificate.L otherwise. With more certificates, for
// example a signer plus two chain certificates giving a Count of 3, the whole storage is passed
// instead.
self.E(0,"OfficeSigner.BeforeSign.OfficeDocument",dot);self.E(0,"OfficeSigner.BeforeSign.OfficeBinaryXMLSignatureHandler",binaryXmlHandler);if(asyncMode)if(certStorage.Count==1)asyncState=binaryXmlHandler.InitiateAsyncSign(
dcParams,certStorage[0],true,SBStrUtils.__Global.StrToUTF8(externalCrypto.z()));else asyncState=binaryXmlHandler.InitiateAsyncSign(dcParams,(SBCustomCertStorage.TElCustomCertStorage)certStorage,SBStrUtils.__Global.StrToUTF8(externalCrypto.z()));
else if(certStorage.Count==1)binaryXmlHandler.Sign((SBX509.TElX509Certificate)signingCertificate.L);else binaryXmlHandler.Sign((SBCustomCertStorage.TElCustomCertStorage)certStorage);break;}}else if(dot.OpenXMLDocument!=
null){if(signatureLineIndex>=0&&(signatureLineIndex>=dot.OpenXMLDocument.SignatureLineCount||dot.OpenXMLDocument[signatureLineIndex].SignatureHandler!=null))lj.H(1048578,"Signature line index is out of bounds");
// The bounds check above admits a signature line index only if it is below SignatureLineCount and
// that line has no handler yet; -1 bypasses it. Then, for an unsigned document whose DocumentType
// is 3 and whose WorkbookCalculationMode is not 1, the mode is set to Manual before the handler is
// added.
if(!dot.IsSigned&&(int)dot.OpenXMLDocument.DocumentType==3&&(int)dot.OpenXMLDocument.WorkbookCalculationMode!=1)dot.OpenXMLDocument.WorkbookCalculationMode
=SBOffice.TSBOfficeWorkbookCalculationMode.Manual;SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler openXmlHandler=new SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler(
(SBBaseClasses.TSBComponentBase)null);dot.AddSignature((SBOffice.TElOfficeCustomSignatureHandler)openXmlHandler,true);openXmlHandler.OnPrepareSignature+=new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(
HandlePrepareSignature);openXmlHandler.DigestMethod=SBXMLSec.__Global.HashAlgorithmToDigestMethod(Zk.Dh(hashAlgorithm));if(signWholeDocument)openXmlHandler.AddDocument();else openXmlHandler.AddPart(dot.OpenXMLDocument.OfficeDocumentPart);
// signWholeDocument chooses between covering the whole package and covering only the main document
// part, and core properties are added only on request. A non-negative signatureLineIndex binds
// this handler to that line, which the earlier bounds check guards. Dk() supplies the XAdES
// processor and returns null here unless a subclass overrides it.
if(signCoreProperties)openXmlHandler.AddCoreProperties();self.ApplySignatureInfo(openXmlHandler.SignatureInfoV1);if(this.signatureId!="#auto")openXmlHandler.SignatureId=this.signatureId;if(signatureLineIndex>=0)dot.OpenXMLDocument[signatureLineIndex].SignatureHandler=openXmlHandler;openXmlHandler.OwnXAdESProcessor=
true;openXmlHandler.XAdESProcessor=this.Dk();self.E(0,"OfficeSigner.BeforeSign.OfficeDocument",dot);self.E(0,"OfficeSigner.BeforeSign.OfficeOpenXMLSignatureHandler",openXmlHandler);
// OpenXML async signing embeds the certificate InSignature, while the OpenXPS branch below uses
// InCertificatePart. Both follow the same one-certificate-versus-storage rule as the binary XML
// branch. The OpenXPS handler always adds the whole document, and adds core properties and the
// signature origin only when their flags are set.
if(asyncMode)if(certStorage.Count==1)asyncState=openXmlHandler.InitiateAsyncSign(dcParams,certStorage[0],SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature,SBStrUtils.__Global.StrToUTF8(externalCrypto.z()));
else asyncState=openXmlHandler.InitiateAsyncSign(dcParams,(SBCustomCertStorage.TElCustomCertStorage)certStorage,SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature,SBStrUtils.__Global.StrToUTF8(
externalCrypto.z()));else if(certStorage.Count==1)openXmlHandler.Sign((SBX509.TElX509Certificate)signingCertificate.L);else openXmlHandler.Sign((SBCustomCertStorage.TElCustomCertStorage)certStorage);}else if(dot.OpenXPSDocument!=null)
{SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler xpsHandler=new SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler((SBBaseClasses.TSBComponentBase)null);dot.AddSignature(
(SBOffice.TElOfficeCustomSignatureHandler)xpsHandler,true);xpsHandler.OnPrepareSignature+=new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(HandlePrepareSignature);xpsHandler.DigestMethod=SBXMLSec.__Global.HashAlgorithmToDigestMethod(
Zk.Dh(hashAlgorithm));xpsHandler.AddDocument();if(signCoreProperties)xpsHandler.AddCoreProperties();if(signSignatureOrigin)xpsHandler.AddSignatureOrigin();xpsHandler.OwnXAdESProcessor=true;xpsHandler.XAdESProcessor=this.Dk();self.E(0,
"OfficeSigner.BeforeSign.OfficeDocument",dot);self.E(0,"OfficeSigner.BeforeSign.OfficeOpenXPSSignatureHandler",xpsHandler);if(asyncMode)if(certStorage.Count==1)asyncState=xpsHandler.InitiateAsyncSign(
dcParams,certStorage[0],SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InCertificatePart,SBStrUtils.__Global.StrToUTF8(externalCrypto.z()));else asyncState=xpsHandler.InitiateAsyncSign(dcParams,(SBCustomCertStorage.TElCustomCertStorage)
certStorage,SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InCertificatePart,SBStrUtils.__Global.StrToUTF8(externalCrypto.z()));else if(certStorage.Count==1)xpsHandler.Sign((SBX509.TElX509Certificate)
signingCertificate.L);else xpsHandler.Sign((SBCustomCertStorage.TElCustomCertStorage)certStorage);}else if(dot.OpenDocument!=null){SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler=new 
SBOfficeSecurity.TElOpenOfficeSignatureHandler((SBBaseClasses.TSBComponentBase)null);dot.AddSignature((SBOffice.TElOfficeCustomSignatureHandler)openOfficeHandler,true);
// HandlePrepareSignature is attached to all four XML-based handlers: binary XML, OpenXML, OpenXPS
// and OpenDocument. The CryptoAPI handler gets no such hook, and its branch rejects external mode
// instead.
openOfficeHandler.OnPrepareSignature+=new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(HandlePrepareSignature);openOfficeHandler.DigestMethod=SBXMLSec.__Global.HashAlgorithmToDigestMethod(Zk.Dh(hashAlgorithm));
// OpenDocument signing always covers the whole document; signWholeDocument and signCoreProperties
// are not read here. A format not matched by any branch leads to lj.H with 24117250. Exceptions
// inside the inner try go to el.c with "Failed to sign data". The finally then releases
// certStorage, dcParams and pskHandler through lj.MY, closes the document and calls DR, an empty
// virtual hook.
openOfficeHandler.AddDocument();if(this.signatureId!="#auto")openOfficeHandler.SignatureId=this.signatureId;openOfficeHandler.OwnXAdESProcessor=true;openOfficeHandler.XAdESProcessor=this.Dk();self.E(0,"OfficeSigner.BeforeSign.OfficeDocument",
dot);self.E(0,"OfficeSigner.BeforeSign.OpenOfficeSignatureHandler",openOfficeHandler);if(asyncMode)if(certStorage.Count==1)asyncState=openOfficeHandler.InitiateAsyncSign(dcParams,certStorage[0],SBStrUtils.__Global.StrToUTF8(externalCrypto.z()));
else asyncState=openOfficeHandler.InitiateAsyncSign(dcParams,(SBCustomCertStorage.TElCustomCertStorage)certStorage,SBStrUtils.__Global.StrToUTF8(externalCrypto.z()));else if(certStorage.Count==1)openOfficeHandler.Sign((SBX509.TElX509Certificate)
signingCertificate.L);else openOfficeHandler.Sign((SBCustomCertStorage.TElCustomCertStorage)certStorage);}else lj.H(24117250,"Unsupported document format");self.E(0,"OfficeSigner.AfterSign.OfficeDocument",
dot);success=true;}catch(System.Exception ex){el.c(ex,"Failed to sign data");}}finally{object obj=certStorage;lj.MY(ref obj);certStorage=(SBCustomCertStorage.TElMemoryCertStorage)
obj;obj=dcParams;lj.MY(ref obj);dcParams=(SBDCSec.TElDCParameters)obj;obj=pskHandler;lj.MY(ref obj);pskHandler=(SBDCSec.TElDCClientPSKRequestSignatureHandler)obj;self.CloseDocument(success);this.DR();}return
 asyncState;}protected virtual SBXMLAdESIntf.TElXAdESSigner Dk(){return null;}protected virtual void DR(){}protected void CreateTempFileName(){string fileName;if(!lj.MA(dov))fileName=SBStrUtils.__Global.SBExtractFileName(
dov);else fileName="temp.tmp";tempFileName=SBStrUtils.__Global.PathConcatenate(doy,SBStrUtils.__Global.ReplaceExt(fileName,"tmp"));int counter=0;while(true){if(!System.IO.File.Exists(
tempFileName)){break;}counter++;tempFileName=SBStrUtils.__Global.PathConcatenate(doy,SBStrUtils.__Global.ReplaceExt(fileName,"tmp"+lj.DD(counter)));}}protected void FinalizeOutput(bool save){if(save)this.outputBytes=
el.E(dou,outputFile,outputStream,doy);object obj=dou;lj.MY(ref obj);dou=(System.IO.Stream)obj;if(!lj.MA(tempFileName))System.IO.File.Delete(tempFileName);}protected void LoadDocument(){WDk self=this;tempFileName=
"";System.IO.Stream source;object obj;System.Exception error;if(!lj.MA(dov))if(lj.MA(doy)){source=el.U(dov);try{dou=new System.IO.MemoryStream();SBStreams.__Global.CopyStream(
source,dou,0L,SBStreams.__Global.StreamSize(source),false);SBStreams.__Global.SetStreamPosition(dou,0L);}finally{obj=source;lj.MY(ref obj);source=(System.IO.Stream)obj;}}else{try{
// When dov is set, an empty doy copies the file fully into a MemoryStream, and a set doy copies it
// to a temp file whose stream becomes dou. Without dov, a null dox means dow is opened through
// el.f; otherwise dox is copied into memory or, when doy is set, into a new temp file.
// CreateTempFileName joins doy with the input name (or "temp.tmp") under the extension tmp. While
// that file exists, it retries with tmp followed by lj.DD(counter) for counter 1, 2 and so on.
// FinalizeOutput deletes the temp file afterwards.
self.CreateTempFileName();System.IO.File.Copy(dov,tempFileName,true);}catch(System.Exception copyError){error=copyError;el.c(error,"Failed to create a temporary file");}dou=el.I(tempFileName);}else if(dox==null)
dou=el.f(dow);else if(lj.MA(doy)){dou=new System.IO.MemoryStream();SBStreams.__Global.CopyStream(dox,dou,0L,SBStreams.__Global.StreamSize(dox),true);SBStreams.__Global.SetStreamPosition(
dou,0L);}else{try{self.CreateTempFileName();}catch(System.Exception tempError){error=tempError;el.c(error,"Failed to create a temporary file");}dou=el.E(tempFileName);SBStreams.__Global.CopyStream(dox,
dou,0L,SBStreams.__Global.StreamSize(dox),true);SBStreams.__Global.SetStreamPosition(dou,0L);}dot=new SBOffice.TElOfficeDocument();try{dot.Open(dou);self.E(0,
"OfficeSigner.AfterOpenDocument.OfficeDocument",dot);if(owner!=null)owner.FireNotification("DocumentLoaded","");}catch(System.Exception openError){error=openError;obj=dot;lj.MY(
ref obj);dot=(SBOffice.TElOfficeDocument)obj;self.FinalizeOutput(false);el.c(error,"Failed to load the Office file");}if(!dot.Signable){obj=dot;lj.MY(ref obj);dot=(SBOffice.TElOfficeDocument)
obj;self.FinalizeOutput(false);lj.H(24117251,"The document cannot be signed");}}protected void CloseDocument(bool save){WDk self=this;try{try{dot.Close();}catch(System.Exception ex){save=
false;el.c(ex,"Failed to save the file");}}finally{object obj=dot;lj.MY(ref obj);dot=(SBOffice.TElOfficeDocument)obj;self.FinalizeOutput(save);}}protected bool IsSignatureTypeCompatible(){switch(signatureType)
{case 1:case 2:return(int)dot.DocumentFormat==1;case 3:return(int)dot.DocumentFormat==2;case 4:return(int)dot.DocumentFormat==3;case 5:return(int)dot.DocumentFormat
==4;default:return true;}}protected void ApplySignatureInfo(SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 info){info.Assign(signatureInfo);}protected void HandleRemoteSign(object sender,byte[] data,ref byte[]
 signature){WDk self=this;SBXMLSig.TElXMLSigner signer;if(sender is SBXMLSig.TElXMLSigner)signer=sender as SBXMLSig.TElXMLSigner;else signer=null;signature=self.ExternalSign(signer,data);}protected void HandlePrepareSignature(object sender,SBXMLSig.TElXMLSigner
 signer){WDk self=this;if(this.externalSigning){if(self.TK().U()==0)signer.RemoteSigningParams.SignatureType=SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;else lj.H(1048578,"Unsupported async sign method");
signer.RemoteSigningParams.ExternalHashCalculation=externalCrypto.Rx();signer.OnRemoteSign+=new SBXMLSig.TSBXMLRemoteSignEvent(HandleRemoteSign);}}protected byte[] ExternalSign(SBXMLSig.TElXMLSigner signer,
byte[] data){byte[] result;if(owner==null){result=lj.g();return result;}try{string pars="";string hashAlg="";SBX509.TElX509Certificate cert;SBXMLSec.TElXMLKeyInfoX509Data x509Data;int certIndex;if(signer!=null)
{hashAlg=hashAlgorithm;if(signer.RemoteSigningParams.ExternalHashCalculation)pars="InputIsHash=0";else pars="InputIsHash=1";if((int)signer.RemoteSigningParams.SignatureType==0)if(SBXMLSec.__Global.IsRSAPSSSignatureMethod(
signer.SignatureMethod)){pars+=";Scheme=PSS";cert=null;if(signer.KeyData is SBXMLSec.TElXMLKeyInfoX509Data){x509Data=signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data;if(signer.RemoteSigningParams.CertificateIndex>
0)certIndex=signer.RemoteSigningParams.CertificateIndex;else certIndex=0;if(certIndex>=0&&x509Data.CertStorage!=null&&x509Data.CertStorage.Count>certIndex)cert=x509Data.CertStorage[certIndex];}pars+=Zk.DV(cert);}else
 pars+=";Scheme=PKCS1";}string dataString;if(externalCrypto.RR()==3||externalCrypto.RR()==4)dataString=Zk.J(externalCrypto,"",hashAlg,pars,lj.n(data,0,data==null?0:((System.Array)data).Length));else dataString=lj.n(data,0,data==null?0:
((System.Array)data).Length);string[] output=lj.Me("");owner.FireExternalSign("",hashAlg,pars,dataString,output);if(externalCrypto.RR()==3||externalCrypto.RR()==4)result=lj.DQ(Zk.c(externalCrypto,lj.Ml(output)));else result=lj.DQ(
lj.Ml(output));}catch(System.Exception){result=lj.g();}return result;}public string x(){return outputFile;}public void f(string value){outputFile=value;}public System.IO.Stream I(){return
 outputStream;}public void m(System.IO.Stream value){outputStream=value;}public byte[] r(){return this.outputBytes;}public kQ U(){return signingCertificate;}public void I(kQ value){object obj=signingCertificate;lj.MY(
ref obj);signingCertificate=(kQ)obj;if(value!=null){signingCertificate=new kQ();value.L.Clone((SBX509.TElX509Certificate)signingCertificate.L,true);}}public kk v(){return signingChain;}public void v(kk value){if((object)value!=(object)signingChain)if(value!=
null){chainStorage.Wn((ll)value);signingChain=chainStorage;}else{chainStorage.Clear();signingChain=null;}}public int K(){return signatureType;}public void r(int value){if(value>=0&&value<=5)signatureType=value;else signatureType=0;}public string d()
{return hashAlgorithm;}public void g(string value){try{if(lj.MA(value))hashAlgorithm="SHA256";else{SBXMLSec.__Global.HashAlgorithmToDigestMethod(Zk.Dh(value));hashAlgorithm=value;}}catch(System.Exception)
{lj.H(1048580,"Unsupported hash algorithm");}}public bool c(){return signWholeDocument;}public void J(bool value){signWholeDocument=value;}public bool TO(){return signSignatureOrigin;}public void K(bool value){signSignatureOrigin=value;}
/// <summary>
/// The signature-info accessors read and write signatureInfo directly. ApplySignatureInfo copies it
/// with Assign into the binary XML and OpenXML handlers during DoSign, so edits made afterwards
/// miss a handler that is already configured. Sign and expiry times are stored as DateTime and
/// converted to and from text with lj.MG and lj.MO. Among the earlier setters, r turns any type
/// outside 0 to 5 into 0. g stores "SHA256" for an empty name and keeps the old value when the name
/// cannot be mapped to a digest method.
/// </summary>
public bool TT(){return signCoreProperties;}public void BQ(bool value){signCoreProperties=value;}public bool Ts(){return signatureInfo.Included;}public void BB(bool value){signatureInfo.Included=value;}public string TY()
{return signatureInfo.SignatureText;}public void Bc(string value){signatureInfo.SignatureText=value;}public string TW(){return signatureInfo.SignatureComments;}public void BU(string value){signatureInfo.SignatureComments
=value;}public string TQ(){return lj.MG(signTime);}public void BA(string value){signTime=lj.MO(value);}public string Tb(){return lj.MG(expireTime);}public void Bo(string value){expireTime=lj.MO(value);
}public Zp TG(){return externalCrypto;}protected override string Wh(string name){WDk self=this;if(SBStrUtils.__Global.StringEquals(name,"SignatureInfoIncluded",true))return
 this.MG().WZ(self.SignatureInfoIncluded);else if(SBStrUtils.__Global.StringEquals(name,"SignatureInfoText",true))return this.MG().WZ(self.SignatureInfoText);else if(SBStrUtils.__Global.StringEquals(
name,"SignatureInfoComments",true))return this.MG().WZ(self.SignatureInfoComments);else if(SBStrUtils.__Global.StringEquals(name,"SignatureInfoDelegateSuggestedSigner",true))return
 this.MG().WZ(signatureInfo.DelegateSuggestedSigner);else if(SBStrUtils.__Global.StringEquals(name,"SignatureInfoDelegateSuggestedSigner2",true))return this.MG().WZ(
signatureInfo.DelegateSuggestedSigner2);else if(SBStrUtils.__Global.StringEquals(name,"SignatureInfoDelegateSuggestedSignerEmail",true))return this.MG().WZ(signatureInfo.DelegateSuggestedSignerEmail);
else if(SBStrUtils.__Global.StringEquals(name,"SignatureInfoImage",true))return this.MG().WZ(signatureInfo.SignatureImage);else if(SBStrUtils.__Global.StringEquals(
name,"SignatureInfoValidLnImage",true))return this.MG().WZ(signatureInfo.ValidSignatureLnImage);else if(SBStrUtils.__Global.StringEquals(name,"SignatureInfoInvalidLnImage",
true))return this.MG().WZ(signatureInfo.InvalidSignatureLnImage);else if(SBStrUtils.__Global.StringEquals(name,"SignatureInfoSignatureType",true))return this.MG().WZ(
(long)signatureInfo.SignatureType);else if(SBStrUtils.__Global.StringEquals(name,"SignatureInfoAddress1",true))return this.MG().WZ(signatureInfo.SignatureInfoV2.Address1);else
 if(SBStrUtils.__Global.StringEquals(name,"SignatureInfoAddress2",true))return this.MG().WZ(signatureInfo.SignatureInfoV2.Address2);else if(SBStrUtils.__Global.StringEquals(
name,"SignatureId",true))return this.MG().WZ(this.signatureId);else if(SBStrUtils.__Global.StringEquals(name,"SignatureLineIndex",true))return this.MG().WZ((long)signatureLineIndex);else
 if(SBStrUtils.__Global.StringEquals(name,"SignTime",true))return this.MG().WZ(self.SignTimeText);else if(SBStrUtils.__Global.StringEquals(name,"ExpireTime",true))return this.MG().WZ(
self.ExpireTimeText);else if(SBStrUtils.__Global.StringEquals(name,"AsyncDocumentID",true))return this.MG().WZ(asyncDocumentId);else return base.Wh(name);}protected override void R(string
 name,string value){WDk self=this;if(SBStrUtils.__Global.StringEquals(name,"SignatureInfoIncluded",true))self.SignatureInfoIncluded=this.MG().J(value,self.SignatureInfoIncluded);else if(SBStrUtils.__Global.StringEquals(
name,"SignatureInfoText",true))self.SignatureInfoText=this.MG().d(value);else if(SBStrUtils.__Global.StringEquals(name,"SignatureInfoComments",true))self.SignatureInfoComments=this.MG().d(value);else if(SBStrUtils.__Global.StringEquals(
name,"SignatureInfoDelegateSuggestedSigner",true))signatureInfo.DelegateSuggestedSigner=this.MG().d(value);else if(SBStrUtils.__Global.StringEquals(name,"SignatureInfoDelegateSuggestedSigner2",
true))signatureInfo.DelegateSuggestedSigner2=this.MG().d(value);else if(SBStrUtils.__Global.StringEquals(name,"SignatureInfoDelegateSuggestedSignerEmail",true))signatureInfo.DelegateSuggestedSignerEmail
=this.MG().d(value);else if(SBStrUtils.__Global.StringEquals(name,"SignatureInfoImage",true))signatureInfo.SignatureImage=this.MG().b(value,signatureInfo.SignatureImage);else if(SBStrUtils.__Global.StringEquals(
name,"SignatureInfoValidLnImage",true))signatureInfo.ValidSignatureLnImage=this.MG().b(value,signatureInfo.ValidSignatureLnImage);else if(SBStrUtils.__Global.StringEquals(name,"SignatureInfoInvalidLnImage",
true))signatureInfo.InvalidSignatureLnImage=this.MG().b(value,signatureInfo.InvalidSignatureLnImage);else if(SBStrUtils.__Global.StringEquals(name,"SignatureInfoSignatureType",true))
signatureInfo.SignatureType=this.MG().WF(value,signatureInfo.SignatureType);else if(SBStrUtils.__Global.StringEquals(name,"SignatureInfoAddress1",true))signatureInfo.SignatureInfoV2.Address1
=this.MG().d(value);else if(SBStrUtils.__Global.StringEquals(name,"SignatureInfoAddress2",true))signatureInfo.SignatureInfoV2.Address2=this.MG().d(value);else if(SBStrUtils.__Global.StringEquals(
name,"SignatureId",true))this.signatureId=this.MG().d(value);else if(SBStrUtils.__Global.StringEquals(name,"SignatureLineIndex",true))signatureLineIndex=this.MG().WF(value,signatureLineIndex);else if(SBStrUtils.__Global.StringEquals(
name,"SignTime",true))self.SignTimeText=this.MG().d(value);else if(SBStrUtils.__Global.StringEquals(name,"ExpireTime",true))self.ExpireTimeText=this.MG().d(value);else if(SBStrUtils.__Global.StringEquals(
name,"AsyncDocumentID",true))asyncDocumentId=this.MG().d(value);else base.R(name,value);}public WDk(object component,object context):base(component,context){this.MC(component);tempFileName="";outputFile="";outputStream=null;signingCertificate=null;chainStorage=
new kk();signingChain=chainStorage;signatureType=0;hashAlgorithm="SHA256";signWholeDocument=true;signSignatureOrigin=false;signCoreProperties=false;signatureInfo=new SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1();signatureId="#auto";signatureLineIndex=-1;expireTime=SBUtils.__Global.EmptyDateTime();
// The constructor sets these defaults: SHA256, whole-document signing on, signature origin and
// core properties off, the "#auto" ID, line index -1, empty sign and expiry times, and an empty
// async document ID. MS releases externalCrypto, dot, the certificate, chainStorage and
// signatureInfo through lj.MY before base.MS. signingChain needs no separate release, because it
// refers to chainStorage or is null.
signTime=SBUtils.__Global.EmptyDateTime();externalCrypto=new Zp();asyncDocumentId="";Zh.d().K();}public override void MS(){object obj=externalCrypto;lj.MY(ref obj);externalCrypto=(Zp)obj;obj=dot;lj.MY(ref obj);dot
=(SBOffice.TElOfficeDocument)obj;obj=signingCertificate;lj.MY(ref obj);signingCertificate=(kQ)obj;obj=chainStorage;lj.MY(ref obj);chainStorage=(kk)obj;obj=signatureInfo;lj.MY(ref obj);signatureInfo=(SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1)
obj;base.MS();}[lh("Sign")]public void Tx(){WDk self=this;self.DoSign(false,false);}[lh("SignExternal")]public void TI(){WDk self=this;self.DoSign(true,false);}[lh("SignAsyncBegin")]
public string Tr(){WDk self=this;SBDC.TElDCAsyncState asyncState=null;System.IO.MemoryStream stream;object obj;try{asyncState=self.DoSign(false,true);stream=new System.IO.MemoryStream();try{if(
externalCrypto.RR()==4)asyncState.SaveToStream(stream,SBDCJSONEnc.__Global.DCJSONEncoding());else asyncState.SaveToStream(stream,SBDCXMLEnc.__Global.DCXMLEncoding());return SBStrUtils.__Global.UTF8ToStr(
SBStreams.__Global.StreamReadAll(stream));}finally{obj=stream;lj.MY(ref obj);stream=(System.IO.MemoryStream)obj;}}finally{obj=asyncState;lj.MY(ref obj);asyncState=(SBDC.TElDCAsyncState)obj;}}[lh(
"SignAsyncEnd")]public void Bf(string asyncReply){WDk self=this;if(lj.MA(dov)&&dox==null&&(dow==null||((System.Array)dow).Length==0))lj.H(1048578,"Neither input filename nor an input stream have been provided");
// Bf repeats DoSign's input and output checks but skips the certificate checks, because the
// signature value comes from the async reply. Its input must be a document that already holds the
// pending signature saved by a Tr run.
if(!lj.MA(dov)&&!(dox==null))lj.H(1048578,"Either input filename or input stream should be specified, but not both");if(!lj.MA(dov)&&!System.IO.File.Exists(
dov))lj.H(24117249,"The input file does not exist");if(!lj.MA(outputFile)&&!(outputStream==null))lj.H(1048578,"Either output filename or output stream should be specified, but not both");
// The reply is parsed with Zi.x using asyncDocumentId and a flag that is true when
// externalCrypto.RR() is 4. This mirrors Tr, which serializes the state as JSON for 4 and as XML
// otherwise. A document with no signature handlers is refused with 24117258.
bool success=false;self.LoadDocument();SBDC.TElDCAsyncState asyncState=Zi.x(asyncReply,asyncDocumentId,externalCrypto.RR()==4);try{if(dot.SignatureHandlerCount<=0)lj.H(24117258,"No signature found to complete the asynchronous signing");
// The most recently added handler is the one completed; with three handlers, that is index 2.
try{SBOffice.TElOfficeCustomSignatureHandler handler=dot[dot.SignatureHandlerCount-1];self.E(0,"OfficeSigner.BeforeCompleteAsyncSign.SignatureHandler",handler);if(handler
 is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler){SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler=handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
// Dk()'s XAdES processor is set again on OpenXML-based, binary XML and OpenDocument handlers, as
// DoSign did; a handler of any other kind is completed without it. The finally releases the parsed
// state, closes the document (saving only on success) and calls DR.
openXmlHandler.OwnXAdESProcessor=true;openXmlHandler.XAdESProcessor=this.Dk();}else if(handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler){SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler
 binaryXmlHandler=handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;binaryXmlHandler.OwnXAdESProcessor=true;binaryXmlHandler.XAdESProcessor=this.Dk();}else if(handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
{SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler=handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;openOfficeHandler.OwnXAdESProcessor=true;openOfficeHandler.XAdESProcessor=this
.Dk();}dot.CompleteAsyncSign(handler,asyncState);success=true;}catch(System.Exception ex){el.c(ex,"Failed to sign data");}}finally{object obj=asyncState;lj.MY(ref obj);asyncState=(SBDC.TElDCAsyncState)
obj;self.CloseDocument(success);this.DR();}}[lh("ExtractAsyncData")]public string Bm(string asyncReply){WDk self=this;SBDC.TElDCAsyncState asyncState=Zi.x(asyncReply,asyncDocumentId,externalCrypto.RR()==4);try{self.E(0,
"OfficeSigner.BeforeExtractAsyncData.AsyncState",asyncState);byte[] data=SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(asyncState);return SBStrUtils.__Global.UTF8ToStr(
data);}finally{object obj=asyncState;lj.MY(ref obj);asyncState=(SBDC.TElDCAsyncState)obj;}}[ln]protected bool SignatureInfoIncluded{get{WDk self=this;return self.Ts();}set{WDk self=this;self.BB(value);}}[
ln]protected string SignatureInfoText{get{WDk self=this;return self.TY();}set{WDk self=this;self.Bc(value);}}[ln]protected string SignatureInfoComments{get{WDk self=this;return self.TW();}set{WDk self=this;
// These protected properties forward to the accessor pairs. Wh and R use them for
// SignatureInfoIncluded, SignatureInfoText, SignatureInfoComments, SignTime and ExpireTime, so
// text settings pass through the same lj.MG and lj.MO conversions.
self.BU(value);}}[ln]protected string SignTimeText{get{WDk self=this;return self.TQ();}set{WDk self=this;self.BA(value);}}[ln]protected string ExpireTimeText{get{WDk self=this;return self.Tb();}
// Y exposes the signature type under the name OfficeSignatureType, with the same 0-to-5 clamping
// as r. TK returns externalCrypto and is what HandlePrepareSignature consults. MG returns the
// single dt instance, whose i method constructs a new WDk for a component and context.
set{WDk self=this;self.Bo(value);}}[lk("OfficeSignatureType")]public int Y{get{WDk self=this;return self.K();}set{WDk self=this;self.r(value);}}public Zp TK()
{WDk self=this;return self.TG();}public override lV.IW MG(){return dt.Instance;}public class dt:WDQ.dW{internal static readonly dt Instance;public dt(){}public override System.Type
 MO()=>typeof(WDk);static dt()=>Instance=new dt();public override object i(object component,object context)=>new WDk(component,context);}}}
