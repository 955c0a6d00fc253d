/*
 * Builds and checks X.509 certificates, certificate requests and PKCS#12 (PFX) archives, and
 * parses and normalizes distinguished-name strings. BuildPfx puts an optional private key into a
 * shrouded key bag, and the certificate plus the issuer's chain into cert bags. It encrypts each
 * of these either with a PKCS#12 password-based scheme or with PBES2 using PBKDF2-HMAC-SHA256,
 * then adds an HMAC-SHA1 MAC over the result unless PlatformInfo._vl is set. IssueCertificate
 * fills and signs a v3 certificate; CreateSelfSignedCertificate and SignCertificateRequest both
 * end in it, and CreateCertificateRequest signs a request the same way. VerifySignedCertificate
 * and VerifySignature check signatures, and the DN helpers share ReadDnToken to split
 * "name=value,..." text.
 */
namespace KerberosClient{internal partial class CertificateHelper{public static byte[] BuildPfx(CertificateAsn certificate,string password,CryptoKey key,Certificate issuer,string keyAlgorithm,string certAlgorithm){ByteBuilder keyContentInfo=null;AttributeEntry localKeyIdAttribute=null;byte[] salt=new byte[AesBlockSize];if(key !=null){PrivateKeyInfoAsn privateKeyInfo=null;if(key._gZA()){privateKeyInfo=ToPkcs8Rsa(key._9wH());}
else if(key._hoD()){privateKeyInfo=ToPkcs8Dsa(key._d3());}
else if(key._fBI() || key._vCC()){privateKeyInfo=ToPkcs8Ec(key._fBI()?key._Xac():key._eIC());}
// The key algorithm must be one of the six PKCS#12 PBE OIDs (SHA-1 based RC4, triple DES or RC2),
// or AES-256-CBC, AES-128-CBC or DES-EDE3-CBC, which go through PBES2. Any other OID throws error
// 271 before anything is encrypted.
bool keyUsesPkcs12Pbe;if(keyAlgorithm.Equals("1.2.840.113549.1.12.1.1") || keyAlgorithm.Equals("1.2.840.113549.1.12.1.2") || keyAlgorithm.Equals("1.2.840.113549.1.12.1.3") || keyAlgorithm.Equals("1.2.840.113549.1.12.1.4") || keyAlgorithm.Equals("1.2.840.113549.1.12.1.5") || keyAlgorithm.Equals("1.2.840.113549.1.12.1.6")){keyUsesPkcs12Pbe=true;}
else if(keyAlgorithm.Equals("2.16.840.1.101.3.4.1.42") || keyAlgorithm.Equals("2.16.840.1.101.3.4.1.2") || keyAlgorithm.Equals("1.2.840.113549.3.7")){keyUsesPkcs12Pbe=false;}
else{throw new MailException(271,"The PFX key encrypt algorithm " + keyAlgorithm + " is not supported.");}
// In the PKCS#12 branch the bag records the PBE OID with the salt and 2000 iterations. EncryptPbe
// derives its key and IV from the password with these same values, so a reader can repeat the
// derivation from the stored parameters.
CertificateSigner._eQh(salt,0,salt.Length);PlainKeyBag keyBag=new PlainKeyBag();if(keyUsesPkcs12Pbe){PbeParameters keyPbeParams=new PbeParameters();keyPbeParams._iwi._px=salt;keyPbeParams._h0H._BtC=2000;keyBag._Ynd._azG._5Kb=keyAlgorithm;keyBag._Ynd._S4H=keyPbeParams;keyBag._vQc._px=EncryptPbe(privateKeyInfo._dnc(),keyAlgorithm,keyPbeParams._iwi._px,keyPbeParams._h0H._BtC,password);}
else{int keyLength=0;int ivLength=0;if(keyAlgorithm.Equals("2.16.840.1.101.3.4.1.42"))
{keyLength=32;ivLength=AesBlockSize;}
else if(keyAlgorithm.Equals("2.16.840.1.101.3.4.1.2"))
{keyLength=AesBlockSize;ivLength=AesBlockSize;}
else if(keyAlgorithm.Equals("1.2.840.113549.3.7"))
{keyLength=CurveBrainpoolP512T1;ivLength=8;}
// In the PBES2 branch one PBKDF2-HMAC-SHA256 call over the password bytes yields
// keyLength+ivLength bytes. For example, AES-256 asks for 32 key bytes followed by AesBlockSize IV
// bytes. Any failure here is rewrapped as error 9999.
byte[] keyBytes=new byte[keyLength];byte[] ivBytes=new byte[ivLength];byte[] derived;try{derived=CertificateSigner._CjA("hmacsha256",TextUtil._f9D(password),salt,2000,keyLength+ivLength);}
catch(System.Exception ex){throw new MailException(9999,ex.Message);}
// The first keyLength derived bytes become the cipher key and the rest become the IV. The
// identifier is set to PBES2 (1.2.840.113549.1.5.13). Its parameters name PBKDF2 with
// hmacWithSHA256 (1.2.840.113549.2.9), carry the same salt and the 2000 iterations used above, and
// name the cipher with this IV. These are serialized and stored as raw parameter bytes, because
// decryption needs exactly these values.
IPWorks.KeyChecks.ArrayHelper._R3B(derived,0,keyBytes,0,keyLength);IPWorks.KeyChecks.ArrayHelper._R3B(derived,keyLength,ivBytes,0,ivLength);Pbes2Parameters pbes2=CreatePbeEncryptionInfo(keyAlgorithm,"1.2.840.113549.2.9",salt,2000,ivBytes);ByteWriter writer=new ByteWriter();pbes2._4(writer);keyBag._Ynd._azG._5Kb="1.2.840.113549.1.5.13";keyBag._Ynd._S4H._2VD(writer._10f());keyBag._vQc._px=EncryptContent(privateKeyInfo._dnc(),keyAlgorithm,keyBytes,ivBytes);}
// The localKeyId attribute object is kept outside this block because the leaf certificate's bag
// reuses it, so key and certificate carry matching IDs. The friendly name is CurveBrainpoolP160T1
// characters, each taken from CertificateSigner._YRC(9).
localKeyIdAttribute=new AttributeEntry();localKeyIdAttribute._ajb._5Kb="1.2.840.113549.1.9.21";SubjectKeyId localKeyId=new SubjectKeyId();localKeyId._px=TextUtil._CRb(0x1000000);localKeyIdAttribute._ZtG._tKI(localKeyId);AttributeEntry friendlyNameAttribute=new AttributeEntry();friendlyNameAttribute._ajb._5Kb="1.2.840.113549.1.9.20";string friendlyName="";for(int i=0;i < CurveBrainpoolP160T1 ;i++){friendlyName+=CertificateSigner._YRC(9).ToString();}
// The friendly name is encoded as UTF-16BE under tag 30 (BMPString). The key bag becomes a
// pkcs8ShroudedKeyBag SafeBag with both attributes and goes into a SafeContents sequence. That
// sequence is wrapped as an OCTET STRING in a plain data ContentInfo, because the key is already
// encrypted inside the bag.
DsaAlgorithmParamsAsn friendlyNameValue=new DsaAlgorithmParamsAsn();friendlyNameValue._v4F(30);friendlyNameValue._px=TextUtil._zBB(friendlyName,"UTF-16BE");friendlyNameAttribute._ZtG._tKI(friendlyNameValue);BagEntry keySafeBag=new BagEntry();keySafeBag._uLB._5Kb="1.2.840.113549.1.12.10.1.2";keySafeBag._Ojf._xVC=keyBag;keySafeBag._wE._tKI(localKeyIdAttribute);keySafeBag._wE._tKI(friendlyNameAttribute);AsnSequence keySafeContents=new AsnSequence();keySafeContents._tKI(keySafeBag);OctetValue keyOctets=new OctetValue();keyOctets._px=keySafeContents._dnc();keyContentInfo=new ByteBuilder();keyContentInfo._5Ee._5Kb="1.2.840.113549.1.7.1";keyContentInfo._0WA._xVC=keyOctets;}
// The leaf certificate's bag comes first and carries localKeyId, which is null when no key was
// given. Each certificate from issuer.GetStoreChain() follows without attributes; with no issuer
// only the leaf is stored.
AsnPayload certPayload=new AsnPayload();certPayload._px=certificate._dnc();AsnSequence certBags=new AsnSequence();AddCertificateBag(certBags,localKeyIdAttribute,certPayload);if(issuer !=null){Certificate[] chain=issuer.GetStoreChain();for(int i=0;i < chain.Length ;i++){AsnPayload chainPayload=new AsnPayload();chainPayload._px=chain[i].GetRawCertBytes();AddCertificateBag(certBags,null,chainPayload);}
}
// The same algorithm check as for the key, applied to the certificate set; only the error text
// differs.
bool certUsesPkcs12Pbe;if(certAlgorithm.Equals("1.2.840.113549.1.12.1.1") || certAlgorithm.Equals("1.2.840.113549.1.12.1.2") || certAlgorithm.Equals("1.2.840.113549.1.12.1.3") || certAlgorithm.Equals("1.2.840.113549.1.12.1.4") || certAlgorithm.Equals("1.2.840.113549.1.12.1.5") || certAlgorithm.Equals("1.2.840.113549.1.12.1.6")){certUsesPkcs12Pbe=true;}
else if(certAlgorithm.Equals("2.16.840.1.101.3.4.1.42") || certAlgorithm.Equals("2.16.840.1.101.3.4.1.2") || certAlgorithm.Equals("1.2.840.113549.3.7")){certUsesPkcs12Pbe=false;}
else{throw new MailException(271,"The PFX cert encrypt algorithm " + certAlgorithm + " is not supported.");}
// All cert bags are encrypted together as one EncryptedData (version 0, inner content type data).
// The salt buffer passes through CertificateSigner._eQh again before this second use. The PKCS#12
// branch stores the salt and 2000 iterations alongside the OID.
CertificateSigner._eQh(salt,0,salt.Length);EncryptedDataInfo encryptedData=new EncryptedDataInfo();encryptedData._CUG._BtC=0;encryptedData._mDG._DnH._5Kb="1.2.840.113549.1.7.1";encryptedData._mDG._QwC._azG._5Kb=certAlgorithm;if(certUsesPkcs12Pbe){PbeParameters certPbeParams=new PbeParameters();certPbeParams._iwi._px=salt;certPbeParams._h0H._BtC=2000;encryptedData._mDG._QwC._S4H=certPbeParams;encryptedData._mDG._gQc._px=EncryptPbe(certBags._dnc(),certAlgorithm,certPbeParams._iwi._px,certPbeParams._h0H._BtC,password);}
else{int certKeyLength=0;int certIvLength=0;if(certAlgorithm.Equals("2.16.840.1.101.3.4.1.42"))
{certKeyLength=32;certIvLength=AesBlockSize;}
else if(certAlgorithm.Equals("2.16.840.1.101.3.4.1.2"))
{certKeyLength=AesBlockSize;certIvLength=AesBlockSize;}
else if(certAlgorithm.Equals("1.2.840.113549.3.7"))
{certKeyLength=CurveBrainpoolP512T1;certIvLength=8;}
// This is the same PBKDF2-HMAC-SHA256 derivation as the key path, sized for the certificate
// cipher.
byte[] certKeyBytes=new byte[certKeyLength];byte[] certIvBytes=new byte[certIvLength];byte[] certDerived;try{certDerived=CertificateSigner._CjA("hmacsha256",TextUtil._f9D(password),salt,2000,certKeyLength+certIvLength);}
catch(System.Exception ex){throw new MailException(9999,ex.Message);}
// The derived bytes are split into key and IV and the PBES2 parameters are built as in the key
// path. The DER of the whole cert-bag sequence is then encrypted with EncryptContent.
IPWorks.KeyChecks.ArrayHelper._R3B(certDerived,0,certKeyBytes,0,certKeyLength);IPWorks.KeyChecks.ArrayHelper._R3B(certDerived,certKeyLength,certIvBytes,0,certIvLength);Pbes2Parameters certPbes2=CreatePbeEncryptionInfo(certAlgorithm,"1.2.840.113549.2.9",salt,2000,certIvBytes);ByteWriter certWriter=new ByteWriter();certPbes2._4(certWriter);encryptedData._mDG._QwC._azG._5Kb="1.2.840.113549.1.5.13";encryptedData._mDG._QwC._S4H._2VD(certWriter._10f());encryptedData._mDG._gQc._px=EncryptContent(certBags._dnc(),certAlgorithm,certKeyBytes,certIvBytes);}
// The certificates go into an encryptedData ContentInfo (1.2.840.113549.1.7.6). The
// AuthenticatedSafe lists the key ContentInfo first when present, then the certificates.
ByteBuilder certContentInfo=new ByteBuilder();certContentInfo._5Ee._5Kb="1.2.840.113549.1.7.6";certContentInfo._0WA._xVC=encryptedData;ContentList contents=new ContentList();if(keyContentInfo !=null){contents._tKI(keyContentInfo);}
// When PlatformInfo._vl is set, macData only gets _e5e(false) and no MAC is computed. Otherwise
// the digest is SHA-1 (1.3.14.3.2.26) with a fresh salt of CurveBrainpoolP224T1 bytes from _1Ec.
// The MAC is computed over contents._dnc(), the same bytes wrapped into the outer ContentInfo
// below.
contents._tKI(certContentInfo);MacData macData=new MacData();if(PlatformInfo._vl){macData._e5e(false);}
else{macData._vdA._hB._azG._5Kb="1.3.14.3.2.26";macData._vdA._hB._S4H._e5e(false);salt=CertificateSigner._1Ec(CurveBrainpoolP224T1);macData._3Rg._px=salt;macData._vdA._kkB._px=ComputeMac(contents._dnc(),salt,password);macData._xKE._e5e(false);}
// Returns the DER of a PFX with version 3, whose data ContentInfo holds the encoded
// AuthenticatedSafe, followed by macData.
return new Pkcs7Content(){_dOH={_BtC=3},_sJf={_5Ee={_5Kb="1.2.840.113549.1.7.1"},_0WA={_xVC=new SubjectKeyId(contents._dnc())}},_j0A=macData}._dnc();}
/// <summary>
/// Issues only when key._5nG() is true: serial 1, starting now, valid 365 days, no issuer and no
/// extensions. The hash is SHA1 or SHA256 depending on CertificateSigner._6Dd().
/// </summary>
public static CertificateAsn CreateSelfSignedCertificate(CryptoKey key,string subject){try {if(key._5nG()){return IssueCertificate(key,subject,1,0,365,null,null,CertificateSigner._6Dd()?"SHA1":"SHA256");}
}
catch(System.Exception){}
// Reached both when the key check fails and when issuing throws; the caught exception's message is
// not carried into error 291.
throw new MailException(291,"Cannot create certificate.");}
/// <summary>
/// The signature OID follows the key-algorithm id of the issuer when one is given, otherwise of the
/// key. Id 1 maps hashAlgorithm through GetSignatureOid, id 2 is dsa-with-sha1, id 3 picks an ECDSA
/// OID by curve, and id 4 takes _Q0d._QYF(). Any other id leaves the OID empty. hashAlgorithm only
/// matters for id 1.
/// </summary>
public static CertificateAsn IssueCertificate(CryptoKey key,string subject,int serialNumber,int startDays,int validDays,Certificate issuer,IPWorks.KeyChecks.ObjectList extensions,string hashAlgorithm){string signatureOid="";int keyAlgorithm=issuer==null?key._rYg:issuer.GetKeyAlgorithmId();if(keyAlgorithm==1){signatureOid=GetSignatureOid(hashAlgorithm);}
else if(keyAlgorithm==2){signatureOid="1.2.840.10040.4.3";}
else if(keyAlgorithm==3){if(issuer==null){signatureOid=GetEcdsaSignatureOid(key._GGC._rlI);}
else{signatureOid=GetEcdsaSignatureOid(issuer.ExportPfx()._CF()._GGC._rlI);}
}
else if(keyAlgorithm==4){if(issuer==null){signatureOid=key._Q0d._QYF();}
else{signatureOid=issuer.ExportPfx()._CF()._Q0d._QYF();}
}
// Version value 2 encodes an X.509 v3 certificate. A self-signed certificate takes its issuer name
// from the subject string. Otherwise the issuer certificate is parsed and its subject name copied,
// so the issuer field matches that certificate's subject encoding.
VersionHolder version=new VersionHolder();version._BtC=2;CertificateAsn cert=new CertificateAsn();cert._QVH._Gcb._xVC=version;cert._QVH._qWA._px=new AsnInteger(1,TextUtil._CRb(serialNumber))._y4i();if(issuer==null){cert._QVH._Ahe._Hzb=DecodeBlob(subject);}
else{CertificateAsn issuerCert=new CertificateAsn();issuerCert._cZc(issuer.GetRawCertBytes());cert._QVH._Ahe._Hzb=issuerCert._QVH._mpg._Hzb;}
// notBefore is now plus startDays and notAfter is now plus startDays+validDays, both in UTC. For
// example, 0 and 365 give a certificate from now until 365 days ahead. FormatUtcTime writes its
// chosen time format into timeFormat[0], which is stored with each time. Extensions are added only
// for a non-empty list. Blobs flagged hidden get the _k1h field present with the single byte
// ByteMask, while the others leave it absent.
int[] timeFormat=new int[1];ValidityPeriodAsn validity=cert._QVH._7Ic._6Vd;validity._Zf=FormatUtcTime(System.DateTime.UtcNow.AddDays(startDays),timeFormat);cert._QVH._7Ic._6Vd._Uvh=timeFormat[0];validity=cert._QVH._7Ic._aOg;validity._Zf=FormatUtcTime(System.DateTime.UtcNow.AddDays(startDays + validDays),timeFormat);cert._QVH._7Ic._aOg._Uvh=timeFormat[0];cert._QVH._mpg._Hzb=DecodeBlob(subject);byte[] signature=null;cert._QVH._XGI=GetPublicKeyFromKeyBlob(key);cert._QVH._b1H._azG._5Kb=signatureOid;if(extensions !=null && extensions.Count>0){cert._QVH._3ni._bmb=true;SignatureAlgorithmAsn extensionList=new SignatureAlgorithmAsn();for(int i=0;i < extensions.Count ;i++){NamedBlob blob=(NamedBlob)extensions[i];string oid=blob.GetName();ExtensionItem extension=new ExtensionItem();extension._BJC._5Kb=oid;extension._AIC._px=blob.GetData();if(blob.GetHidden()){extension._k1h._bmb=true;extension._k1h._px=new byte[]{ByteMask };}
else{extension._k1h._bmb=false;}
// Each extension is appended in list order.
extensionList._tKI(extension);}
// The extension list is stored as already-encoded bytes.
cert._QVH._3ni._px=extensionList._dnc();}
// The outer signatureAlgorithm repeats the OID placed in the to-be-signed part. The hash name
// defaults to SHA1 and is looked up from the signature OID for RSA and ECDSA issuers. Id 4 needs
// no hash name, only _e5e(false) on the parameters.
cert._dyd._azG._5Kb=signatureOid;string hashName="SHA1";if(issuer !=null){if(issuer.GetKeyAlgorithmId()==1){hashName=GetRsaHashName(signatureOid);}
else if(issuer.GetKeyAlgorithmId()==3){hashName=GetEcdsaHashName(signatureOid);}
else if(issuer.GetKeyAlgorithmId()==4){cert._dyd._S4H._e5e(false);}
// The DER of the finished to-be-signed part is taken here, so every field must be set before this
// call.
signature=RsaOperations._2Ze(issuer,cert._QVH._dnc(),hashName,false,true,1);}
else{if(key._gZA()){hashName=GetRsaHashName(signatureOid);}
else if(key._fBI()){hashName=GetEcdsaHashName(signatureOid);}
else if(key._vCC()){cert._dyd._S4H._e5e(false);}
// Self-signed case: the key signs its own to-be-signed DER, using a hash picked from the key type
// just as for an issuer.
signature=RsaOperations._4tb(key,cert._QVH._dnc(),hashName,false,true,1);}
// The signature becomes a BIT STRING whose first byte, left 0 by the array allocation, is the
// unused-bits count. For example, a 256-byte signature is stored as 257 bytes.
byte[] bitString=new byte[signature.Length + 1];IPWorks.KeyChecks.ArrayHelper._R3B(signature,0,bitString,1,signature.Length);cert._3ac._px=bitString;return cert;}
/// <summary>
/// A request starts with version 0, the parsed subject, the key's public key and an RSA signature
/// OID from hashAlgorithm. Extensions are attached as the given list when non-empty.
/// </summary>
public static CertificateRequestAsn CreateCertificateRequest(CryptoKey key,string subject,string hashAlgorithm,IPWorks.KeyChecks.ObjectList extensions){CertificateRequestAsn request=new CertificateRequestAsn();request._rDd._LCA._BtC=0;request._rDd._ddE._Hzb=DecodeBlob(subject);request._rDd._3Pb=GetPublicKeyFromKeyBlob(key);request._RnE._azG._5Kb=GetSignatureOid(hashAlgorithm);if(extensions !=null && extensions.Count> 0){request._rDd._TNF._bmb=true;request._rDd._TNF._PdB=extensions;}
// DSA keys replace the RSA OID with dsa-with-sha1.
if(key._hoD()){request._RnE._azG._5Kb="1.2.840.10040.4.3";request._RnE._S4H._e5e(false);}
// EC keys get an ECDSA OID by curve and _vCC keys get _Q0d._QYF(); RSA keys keep the OID set
// earlier.
if(key._fBI()){request._RnE._azG._5Kb=GetEcdsaSignatureOid(key._GGC._rlI);request._RnE._S4H._e5e(false);}
else if(key._vCC()){request._RnE._azG._5Kb=key._Q0d._QYF();request._RnE._S4H._e5e(false);}
// The hash name comes from the final OID for RSA and EC keys; other key types keep SHA1.
byte[] signature=null;string hashName="SHA1";if(key._gZA()){hashName=GetRsaHashName(request._RnE._azG._5Kb);}
else if(key._fBI()){hashName=GetEcdsaHashName(request._RnE._azG._5Kb);}
// The request info is signed as DER, and the signature is stored as a BIT STRING with a leading
// zero byte.
signature=RsaOperations._4tb(key,request._rDd._dnc(),hashName,false,true,1);byte[] bitString=new byte[signature.Length+1];IPWorks.KeyChecks.ArrayHelper._R3B(signature,0,bitString,1,signature.Length);request._RIe._px=bitString;return request;}
/// <summary>
/// The PEM label "NEW CERTIFICATE REQUEST" is tried first, then "CERTIFICATE REQUEST".
/// </summary>
public static string SignCertificateRequest(byte[] csrData,int serialNumber,int startDays,int validDays,Certificate issuer,string hashAlgorithm){string csrText=TextUtil._m7f(csrData);byte[] csrBytes=ReadPemBlock(csrText,"NEW CERTIFICATE REQUEST");if(csrBytes==null){csrBytes=ReadPemBlock(csrText,"CERTIFICATE REQUEST");}
// When neither PEM block is found, the input is parsed as DER as given.
if(csrBytes==null){csrBytes=csrData;}
// Parse errors are rethrown as error 271 with the parser's message appended.
CertificateRequestAsn request=new CertificateRequestAsn();try {request._cZc(csrBytes);}
catch(MailException ex){throw new MailException(271,"Invalid CSR. " + MailException.GetMessage(ex));}
// The request's public key is loaded into a new CryptoKey, its subject turned back into a string
// and its extensions converted into the list IssueCertificate expects. Any failure in issuing
// becomes error 288.
CryptoKey publicKey=new CryptoKey();SetPublicKeyPem(publicKey,request._rDd._3Pb);string subject=EncodeBlob(request._rDd._ddE._Hzb);IPWorks.KeyChecks.ObjectList extensions=ToExtensionInfoList(ReadExtensions(request._rDd._TNF));byte[] pem;try {pem=TextUtil._dyE(IssueCertificate(publicKey,subject,serialNumber,startDays,validDays,issuer,extensions,hashAlgorithm)._dnc(),"CERTIFICATE");}
catch(System.Exception ex){throw new MailException(288,"Sign CSR failed. " + MailException.GetMessage(ex));}
// Returns the certificate as PEM text labelled CERTIFICATE.
return TextUtil._m7f(pem);}
/// <summary>
/// Input containing "BEGIN CERTIFICATE" is read as PEM; anything else is passed on as DER.
/// </summary>
public static bool VerifyCertificate(byte[] certData,byte[] issuerData){byte[] certBytes=certData;string certText=TextUtil._m7f(certData);if(certText.Contains("BEGIN CERTIFICATE")){certBytes=ReadPemBlock(certText,"CERTIFICATE");}
// The issuer is built from issuerData and checked against the parsed certificate's signature.
ChainCertificate chainCert=new ChainCertificate();chainCert._cZc(certBytes);return VerifySignedCertificate(chainCert._qkI,new Certificate(issuerData));}
/// <summary>
/// The first byte of the signature BIT STRING (the unused-bits count) is dropped. The signature is
/// checked over the re-encoded to-be-signed part, using the certificate's own signature algorithm
/// OID.
/// </summary>
public static bool VerifySignedCertificate(CertificateAsn cert,Certificate issuer){PacketSegment algorithm=new PacketSegment();algorithm._wZf=cert._dyd._azG._5Kb;byte[] signature=TextUtil._xV(cert._3ac._px,1,cert._3ac._px.Length-1); return VerifySignature(issuer,signature,cert._QVH._dnc(),algorithm);}
/// <summary>
/// Any exception, including an unknown hash OID, makes this return false rather than throw. RSA
/// keys with the RSASSA-PSS OID (1.2.840.113549.1.1.10) are verified through CertificateSigner._kFB
/// with the PSS parameters carried in algorithm._7u.
/// </summary>
public static bool VerifySignature(Certificate issuer,byte[] signature,byte[] data,PacketSegment algorithm){ try {string hashName="SHA1";if(issuer.GetKeyAlgorithmId()==1){if(algorithm._wZf.Equals("1.2.840.113549.1.1.10")){CertificateSigner signer=new CertificateSigner();signer._BWB((System.Security.Cryptography.RSAParameters)ExportRsaKey(issuer));byte[] hash=CertificateSigner._iMH(hashName,data);PssParameters pssParams=(PssParameters)algorithm._7u;return signer._kFB(signature,hash,hashName,true,pssParams._nob._wZf,pssParams._aJA,true);}
// Other RSA OIDs map to a hash name through GetRsaHashName, and ECDSA OIDs through
// GetEcdsaHashName; other key types keep SHA1.
hashName=GetRsaHashName(algorithm._wZf);}
else if(issuer.GetKeyAlgorithmId()==3)
{hashName=GetEcdsaHashName(algorithm._wZf);}
// The chosen hash name is handed to RsaOperations._kqA together with the issuer, signature and
// data.
return RsaOperations._kqA(issuer,signature,data,hashName);}
catch(System.Exception){}
return false;}
/// <summary>
/// Besides the PKCS#1 signature OIDs, this also accepts 1.3.14.3.2.29 as SHA1 and the SHA-256
/// digest OID 2.16.840.1.101.3.4.2.1 as SHA256.
/// </summary>
public static string GetRsaHashName(string oid){if(oid.Equals("1.2.840.113549.1.1.2")){return "MD2";}
else if(oid.Equals("1.2.840.113549.1.1.4")){return "MD5";}
else if(oid.Equals("1.2.840.113549.1.1.5") || oid.Equals("1.3.14.3.2.29")){return "SHA1";}
else if(oid.Equals("1.2.840.113549.1.1.11") || oid.Equals("2.16.840.1.101.3.4.2.1")){return "SHA256";}
else if(oid.Equals("1.2.840.113549.1.1.12")){return "SHA384";}
else if(oid.Equals("1.2.840.113549.1.1.13")){return "SHA512";}
else if(oid.Equals("1.2.840.113549.1.1.14")){return "SHA224";}
// Unknown OIDs throw CryptographicException; in VerifySignature that becomes a false result.
throw new System.Security.Cryptography.CryptographicException("Unsupported hash.");}
/// <summary>
/// Maps the ecdsa-with-SHA1/224/256/384/512 OIDs to hash names.
/// </summary>
private static string GetEcdsaHashName(string oid){if(oid.Equals("1.2.840.10045.4.1")){return "SHA1";}
else if(oid.Equals("1.2.840.10045.4.3.2")){return "SHA256";}
else if(oid.Equals("1.2.840.10045.4.3.3")){return "SHA384";}
else if(oid.Equals("1.2.840.10045.4.3.4")){return "SHA512";}
else if(oid.Equals("1.2.840.10045.4.3.1")){return "SHA224";}
// Unknown ECDSA OIDs throw, as in the RSA variant.
throw new System.Security.Cryptography.CryptographicException("Unsupported hash.");	}
/// <summary>
/// Curve ids are grouped onto ecdsa-with-SHA256, SHA384 or SHA512; only the listed ids are
/// accepted.
/// </summary>
private static string GetEcdsaSignatureOid(int curve){switch(curve){case 0:case 10:case 9:case 8:case 7:case 11:case 12:case 13:case 14:case 18:case 19:case 20:case 21:{return "1.2.840.10045.4.3.2";}
case 1:case 15:case 22:case 16:case 23:{return "1.2.840.10045.4.3.3";}
case 2:case 17:case 24:{return "1.2.840.10045.4.3.4";}
// Any other curve id throws.
default:throw new System.Security.Cryptography.CryptographicException("Unsupported algorithm.");}
}
/// <summary>
/// Null or empty input defaults to sha1WithRSAEncryption.
/// </summary>
public static string GetSignatureOid(string hashAlgorithm){if(hashAlgorithm==null || hashAlgorithm.Length <=0){return "1.2.840.113549.1.1.5";}
// Matching is by substring on the upper-cased name, in the order shown. For example, "rsa-sha-256"
// becomes "RSA-SHA-256", contains "SHA-256" and yields 1.2.840.113549.1.1.11.
string upper=hashAlgorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);if(upper.IndexOf("MD2",System.StringComparison.Ordinal)>=0){return "1.2.840.113549.1.1.2";}
else if(upper.IndexOf("MD5",System.StringComparison.Ordinal)>=0){return "1.2.840.113549.1.1.4";}
else if(upper.IndexOf("SHA1",System.StringComparison.Ordinal)>=0 || upper.IndexOf("SHA-1",System.StringComparison.Ordinal)>=0){return "1.2.840.113549.1.1.5";}
else if(upper.IndexOf("SHA256",System.StringComparison.Ordinal)>=0 || upper.IndexOf("SHA-256",System.StringComparison.Ordinal)>=0){return "1.2.840.113549.1.1.11";}
else if(upper.IndexOf("SHA384",System.StringComparison.Ordinal)>=0 || upper.IndexOf("SHA-384",System.StringComparison.Ordinal)>=0){return "1.2.840.113549.1.1.12";}
else if(upper.IndexOf("SHA512",System.StringComparison.Ordinal)>=0 || upper.IndexOf("SHA-512",System.StringComparison.Ordinal)>=0){return "1.2.840.113549.1.1.13";}
else if(upper.IndexOf("SHA224",System.StringComparison.Ordinal)>=0 || upper.IndexOf("SHA-224",System.StringComparison.Ordinal)>=0){return "1.2.840.113549.1.1.14";}
// Text that matches no name is returned unchanged, so a caller may pass an OID directly.
return hashAlgorithm;}
/// <summary>
/// PBES2 parameters name PBKDF2 (1.2.840.113549.1.5.12) with the salt, the iteration count and the
/// PRF OID, whose parameters are PlatformInfo._XJD. The encryption scheme's parameter is the IV,
/// wrapped as a tag-4 OCTET STRING.
/// </summary>
private static Pbes2Parameters CreatePbeEncryptionInfo(string encryptionOid,string prfOid,byte[] salt,int iterations,byte[] iv){Pbkdf2Params kdf=new Pbkdf2Params();kdf._SLi=salt;kdf._VNG=iterations;kdf._KFD._wZf=prfOid;kdf._KFD._M5d=PlatformInfo._XJD;Pbes2Parameters pbes2=new Pbes2Parameters(){_ZhE={_wZf="1.2.840.113549.1.5.12"},_gag=kdf,_yeH={_wZf=encryptionOid} };ByteWriter writer=new ByteWriter();writer._Bhe(4);writer._y8i(iv);writer._lkF();pbes2._yeH._M5d=writer._10f();return pbes2;}
/// <summary>
/// Both AES OIDs use "aes", and the key array's length decides the AES size. DES-EDE3-CBC uses
/// "3des".
/// </summary>
private static byte[] EncryptContent(byte[] data,string algorithmOid,byte[] key,byte[] iv){string cipherName="";CertificateSigner cipher=new CertificateSigner();if(algorithmOid.Equals("2.16.840.1.101.3.4.1.42") || algorithmOid.Equals("2.16.840.1.101.3.4.1.2")){cipherName="aes";}
else if(algorithmOid.Equals("1.2.840.113549.3.7")){cipherName="3des";}
else{throw new MailException(271,"The encrypt algorithm " + algorithmOid + " is not supported.");}
// The cipher runs in CBC mode with PKCS7 padding; its failures become error 271.
try {cipher._LmE(cipherName,key,iv,false,System.Security.Cryptography.CipherMode.CBC,System.Security.Cryptography.PaddingMode.PKCS7);return cipher._17f(data,0,data.Length,true);}
catch(System.Exception ex){throw new MailException(271,ex.Message);}
}
/// <summary>
/// The key size comes from the PKCS#12 PBE OID, for example 192 bits for the 3-key triple DES OID,
/// and falls back to 40.
/// </summary>
private static byte[] EncryptPbe(byte[] data,string algorithmOid,byte[] salt,int iterations,string password){int keyBits=40;if(algorithmOid.Equals("1.2.840.113549.1.12.1.1")){keyBits=128;}
else if(algorithmOid.Equals("1.2.840.113549.1.12.1.2")){keyBits=40;}
else if(algorithmOid.Equals("1.2.840.113549.1.12.1.3")){keyBits=192;}
else if(algorithmOid.Equals("1.2.840.113549.1.12.1.4")){keyBits=128;}
else if(algorithmOid.Equals("1.2.840.113549.1.12.1.5")){keyBits=128;}
else if(algorithmOid.Equals("1.2.840.113549.1.12.1.6")){keyBits=40;}
// The deriver is given the salt, SHA1 and the password. It produces keyBits/8 key bytes (192/8 =
// 24) and an 8-byte IV, both with the same iteration count. The cipher name then follows the same
// OID pairs.
PasswordDeriver deriver=new PasswordDeriver();deriver._iaH(salt);deriver._4pB("SHA1");deriver._YH(password);try {byte[] key=deriver._3zE(iterations,keyBits/8);byte[] iv=deriver._KzE(iterations,8);CertificateSigner cipher=new CertificateSigner();string cipherName="";if(algorithmOid.Equals("1.2.840.113549.1.12.1.1") || algorithmOid.Equals("1.2.840.113549.1.12.1.2")){cipherName="rc4";}
else if(algorithmOid.Equals("1.2.840.113549.1.12.1.3") || algorithmOid.Equals("1.2.840.113549.1.12.1.4")){cipherName="tripledes";}
else if(algorithmOid.Equals("1.2.840.113549.1.12.1.5") || algorithmOid.Equals("1.2.840.113549.1.12.1.6")){cipherName="rc2";}
else{return PlatformInfo._XJD;}
// Encrypts in CBC mode with PKCS7 padding. A MailException keeps its text under error 271, while
// any other failure is reported as an incorrect password.
cipher._LmE(cipherName,key,iv,false,System.Security.Cryptography.CipherMode.CBC,System.Security.Cryptography.PaddingMode.PKCS7);return cipher._17f(data,0,data.Length,true);}
catch(MailException ex){throw new MailException(271,ex.DescriptiveMessage());}
catch(System.Exception){throw new MailException(271,"Cannot open certificate store: The specified password is not correct.");}
}
private static byte[] EnsurePositiveInteger(byte[] value){if(value[0] >=128){byte[] padded=new byte[value.Length + 1];value.CopyTo(padded,1);return padded;}
return value;}
/// <summary>
/// The certificate goes into an x509Certificate certBag (1.2.840.113549.1.9.22.1) inside a certBag
/// SafeBag. The attribute is optional, and only the leaf passes one.
/// </summary>
private static void AddCertificateBag(AsnSequence bags,AttributeEntry attribute,AsnPayload certPayload){ShroudedKeyBag certBag=new ShroudedKeyBag();certBag._9kF._5Kb="1.2.840.113549.1.9.22.1";certBag._Xf._xVC=certPayload;BagEntry safeBag=new BagEntry();safeBag._uLB._5Kb="1.2.840.113549.1.12.10.1.3";safeBag._Ojf._xVC=certBag;if(attribute !=null){safeBag._wE._tKI(attribute);}
bags._tKI(safeBag);}
/// <summary>
/// The MAC key is CurveBrainpoolP224T1 bytes from the SHA1 deriver, seeded with the salt and
/// password and called with 1 as its first argument. The HMAC-SHA1 of the data is returned, and any
/// failure is reported as error 222.
/// </summary>
private static byte[] ComputeMac(byte[] data,byte[] salt,string password){PasswordDeriver deriver=new PasswordDeriver();deriver._iaH(salt);deriver._4pB("SHA1");deriver._YH(password);try {byte[] macKey=deriver._ZPh(1,CurveBrainpoolP224T1);return CertificateSigner._gSe("HMACSHA1",macKey,data);}
catch(System.Exception){throw new MailException(222,"The specified password is not correct.");}
}
/// <summary>
/// Returns null when no text remains. Otherwise the next token is a lone '=' or ',', a
/// double-quoted run, or a bare run up to the next unescaped ',' or '='.
/// </summary>
private static string ReadDnToken(ParseLogger tokenizer){tokenizer._mic();if(tokenizer._mkB()==0){return null;}
// Separators are returned as one-character strings and consumed.
if(tokenizer._Vjb(0)=='=' || tokenizer._Vjb(0)==','){string separator=tokenizer._Vjb(0)+"";tokenizer._wec(1);return separator;}
// Inside quotes, a backslash skips the next character, and the token is returned with its quotes.
// For example, "a\"b" yields all six characters.
if(tokenizer._Vjb(0)=='"'){for(int i=1;i < tokenizer._mkB() ;i++){if(tokenizer._Vjb(i)=='\\'){i++;}
else if(tokenizer._Vjb(i)=='"'){string quoted=TextUtil._2QC(tokenizer._M4C(),0,i+1);tokenizer._wec(i+1);return quoted;}
}
// An unterminated quote returns null, which callers treat as a parse failure.
return null;}
else{for(int i=0;i < tokenizer._mkB() ;i++){if(tokenizer._Vjb(i)=='\\'){i++;}
else if(tokenizer._Vjb(i)==',' || tokenizer._Vjb(i)=='='){string token=TextUtil._2QC(tokenizer._M4C(),0,i);tokenizer._wec(i);return token;}
}
// With no further separator, the rest of the text is the last token.
string rest=tokenizer._M4C();tokenizer._vQh();return rest;}
}
/// <summary>
/// Returns the value of the first component whose name matches exactly, with no case folding or
/// aliasing. For "CN=a,O=b" and name "O", CN is skipped and "b" is returned. Malformed input
/// returns "".
/// </summary>
public static string GetDnValue(string dn,string name){ParseLogger tokenizer=new ParseLogger();tokenizer._Fwd(dn);while(tokenizer._mkB()>0){string key=ReadDnToken(tokenizer);string value=ReadDnToken(tokenizer);if(value==null || !value.Equals("=")){return "";}
value=ReadDnToken(tokenizer);if(key.Equals(name)){return value;}
// The loop ends cleanly only when no separator follows and nothing is left; any other token in the
// separator position returns "".
string separator=ReadDnToken(tokenizer);if(separator==null && tokenizer._mkB()==0){break;}
else if(!separator.Equals(",")){return "";}
}
// A name that is not found also yields "".
return "";}
/// <summary>
/// Components are collected into parallel name and value lists. Malformed input returns dn
/// unchanged, and so does any exception (see the catch).
/// </summary>
public static string NormalizeDistinguishedName(string dn){string result="";try {IPWorks.KeyChecks.ObjectList names=new IPWorks.KeyChecks.ObjectList();IPWorks.KeyChecks.ObjectList values=new IPWorks.KeyChecks.ObjectList();ParseLogger tokenizer=new ParseLogger();tokenizer._Fwd(dn);while(tokenizer._mkB()>0){string name=ReadDnToken(tokenizer);string value=ReadDnToken(tokenizer);if(value==null || !value.Equals("=")){return dn;}
// An "OID." prefix is stripped when an OID follows. OIDs found in DsaAlgorithmParamsAsn._F1H are
// then replaced by their mapped names.
value=ReadDnToken(tokenizer);if(name.ToUpper(System.Globalization.CultureInfo.InvariantCulture).StartsWith("OID.",System.StringComparison.Ordinal) && IsOidString(TextUtil._0aD(name,4))){name=TextUtil._0aD(name,4);}
if(IsOidString(name) && DsaAlgorithmParamsAsn._F1H.ContainsKey(name)){name=DsaAlgorithmParamsAsn._Vjc(name);}
// A ',' or null right after '=' means an empty value; the comma is already consumed. For example,
// "CN=,O=x" gives CN="" and O="x". Names are upper-cased with the invariant culture.
if(value==null || value.Equals(",")){names.Add(name.ToUpper(System.Globalization.CultureInfo.InvariantCulture));values.Add("");}else{names.Add(name.ToUpper(System.Globalization.CultureInfo.InvariantCulture));values.Add(value);string separator=ReadDnToken(tokenizer);if(separator==null && tokenizer._mkB()==0){break;}
else if(!separator.Equals(",")){return dn;}
}
}
// Alias names are unified: S becomes ST, EMAIL and EMAILADDRESS become E, and TITLE becomes T.
for(int i=0;i < names.Count ;i++){if(((string)names[i]).Equals("S")){names._HKC("ST",i);}
if(((string)names[i]).Equals("EMAIL")){names._HKC("E",i);}
if(((string)names[i]).Equals("EMAILADDRESS")){names._HKC("E",i);}
if(((string)names[i]).Equals("TITLE")){names._HKC("T",i);}
// A value starting with '#' is read as hex DER and replaced by its decoded string, so hex and text
// forms compare equal.
if(((string)values[i]).StartsWith("#",System.StringComparison.Ordinal)){string hex=TextUtil._0aD((string)values[i],1);DsaAlgorithmParamsAsn decoded=new DsaAlgorithmParamsAsn();decoded._HkD(false);decoded._cZc(TextUtil._A3h(hex));hex=GetAsn1String(decoded);values._HKC(hex,i);}
}
// This bubble sort orders components by name, then by value, using ordinal comparison. For
// example, "O=b,CN=a" becomes "CN=a,O=b", so component order stops mattering.
for(int i=0;i < names.Count ;i++){for(int j=names.Count-1;j > i ; j--){string prevName=(string)names[j-1];string curName=(string)names[j];string prevValue=(string)values[j-1];string curValue=(string)values[j];if(string.Compare(prevName,curName,System.StringComparison.Ordinal) >0 || (string.Compare(prevName,curName,System.StringComparison.Ordinal)==0 && string.Compare(prevValue,curValue,System.StringComparison.Ordinal) >0)){names._HKC(curName,j-1);values._HKC(curValue,j-1);names._HKC(prevName,j);values._HKC(prevValue,j);}
}
}
// Components are joined as NAME=value with "," and no spaces; quoted values keep their quotes.
for(int i=0;i < names.Count ;i++){if(result.Length>0){result+=",";}
result+=((string)names[i])+"="+((string)values[i]);}
}
catch(System.Exception){result=dn;}
return result;}
/// <summary>
/// A raw substring match is tried first. Only if it fails are both strings normalized and compared
/// again as substrings.
/// </summary>
public static bool ContainsDistinguishedName(string name,string dn){if(dn.IndexOf(name,System.StringComparison.Ordinal) >=0){return true;}
name=NormalizeDistinguishedName(name);dn=NormalizeDistinguishedName(dn);return (dn.IndexOf(name,System.StringComparison.Ordinal) >=0);}
/// <summary>
/// Exact equality is tried first, then both strings are normalized and compared.
/// </summary>
public static bool EqualsDistinguishedName(string first,string second){if(first.Equals(second)){return true;}
first=NormalizeDistinguishedName(first);second=NormalizeDistinguishedName(second);return (first.Equals(second));}
}
}
