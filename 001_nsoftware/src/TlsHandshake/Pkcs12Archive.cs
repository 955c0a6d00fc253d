/*
 * Parses a PKCS#12 archive into parallel lists of certificates and private keys with their bag
 * attributes, decrypting encrypted contents and keys with the stored password. Load fills the
 * lists, sets Certificate to the first certificate, and binds Key to the first private key whose
 * name attribute matches a certificate's; AssignDefaultKey can later fall back to the first
 * private key. Decrypt retries empty passwords in two forms around DecryptWithPassword, which
 * handles PBES2 and the PBES1 schemes. Keys are normalized by DecryptPrivateKey and stored as text
 * labelled PRIVATE KEY for CertificateHelper.LoadPemKey.
 */
using System;
using System.Security.Cryptography;

namespace TlsHandshake
{
internal class Pkcs12Archive
{
private const String Pbes2Oid="1.2.840.113549.1.5.13";
/// <summary>
/// Certificates, CertificateNames and CertificateIds are filled in step, one item per certificate
/// bag, so an index is valid across all three. The three PrivateKey lists follow the same rule.
/// </summary>
public Common.ObjectList Certificates=new Common.ObjectList();
public Common.ObjectList CertificateNames=new Common.ObjectList();
public Common.ObjectList CertificateIds=new Common.ObjectList();
public Common.ObjectList PrivateKeys=new Common.ObjectList();
public Common.ObjectList PrivateKeyNames=new Common.ObjectList();
public Common.ObjectList PrivateKeyIds=new Common.ObjectList();
public byte[] Data=LicenseChecker.Empty;
public CertificateData Certificate;
public KeyMaterial2 Key;
/// <summary>
/// Kept for later decryptions; Decrypt may temporarily swap it between "" and "\0" and restores it
/// afterwards.
/// </summary>
private String password="";
private bool isPbes2;
private String keyAlgorithmOid="";
/// <summary>
/// Null or empty input returns without touching existing state. The lists and Key are cleared
/// before parsing, so a second Load replaces earlier content. If the outer content is not a
/// BerOctetStream, no bags are collected, and the missing certificate then raises MailException.
/// </summary>
public void Load(byte[] data,String password){
if(data==null||data.Length==0){
return ;
}
if(!StringUtil._eUG(data)){
data=StringUtil._mrE(1,data);
}
this.password=password;
Pkcs12Document document=new Pkcs12Document();
document._ndg(data);
SafeBagCollector collector=new SafeBagCollector();
if(document._tkG._2qF._REf is BerOctetStream){
AsnParser parser=new AsnParser((document._tkG._2qF._REf as BerOctetStream)._aeh);
collector._BGE(parser);
}
Certificates.Clear();
CertificateNames.Clear();
CertificateIds.Clear();
PrivateKeys.Clear();
PrivateKeyNames.Clear();
PrivateKeyIds.Clear();
Key=null;
for(int i=0;i<collector._g3h.Count;i++){
DigestState2 item=(DigestState2)collector._g3h[i];
// Each collected item holds either plain safe-contents bytes or an encrypted bag. An encrypted bag
// is decrypted first, and the archive is marked as PBES2 when its scheme OID matches.
if(item._k8E!=null){
ParseSafeContents(item._k8E);
} else if(item._bSA!=null){
EncryptedBag encrypted=item._bSA;
if(Pbes2Oid.Equals(encrypted._i0i._Evg._alj)){
isPbes2=true;
}
byte[] decrypted=Decrypt(encrypted._i0i._XYe._yoC(),encrypted._i0i._Evg);
ParseSafeContents(decrypted);
}
}
Data=data;
Certificate=Certificates.Count==0?null:new CertificateData((ExtendedCertificateOrCertificate)(Certificates[0]));
if(Certificate==null){
throw new MailException("error");
}
// Key goes to the first certificate, in bag order, that has a private key with the same name
// attribute. The method returns there, so later matches are ignored; with no match, Key stays
// null.
for(int j=0;j<CertificateNames.Count;j++){
if(!StringUtil._Hch(GetKeyByName((String)CertificateNames[j]))){
Key=new KeyMaterial2();
CertificateHelper.LoadPemKey(Key,GetKeyByName((String)CertificateNames[j]));
return ;
}
}
}
public void AssignDefaultKey(){
if(Key==null&&PrivateKeys.Count>0){
Key=new KeyMaterial2();
CertificateHelper.LoadPemKey(Key,(String)PrivateKeys[0]);
}
}
public KeyMaterial2 GetKey(){
if(Key!=null){
return Key;
}
if(Certificate!=null){
return Certificate._rnF;
}
return null;
}
private void ParseSafeContents(byte[] data){
SafeContents contents=new SafeContents();
contents._ndg(data);
for(int i=0;i<contents._mjC();i++){
SafeBagInfo bag=(SafeBagInfo)contents._S5C(i);
// Only certificate bags whose type OID equals the one checked here are read; others are skipped.
if(bag._0dH._REf is CertBagAttribute){
CertBagAttribute certBag=(CertBagAttribute)(bag._0dH._REf);
if(certBag._oNg._PII.Equals("1.2.840.113549.1.9.22.1")){
ExtendedCertificateOrCertificate certificate=new ExtendedCertificateOrCertificate();
certificate._ndg(((CertificateValue)(certBag._qPJ._REf))._aeh);
// The name comes from the ...9.21 attribute and the id from the ...9.20 attribute. GetKeyByName
// pairs certificates and keys on the same name attribute.
CertificateNames.Add(GetAttributeValue(bag._QQb._oOG,"1.2.840.113549.1.9.21"));
CertificateIds.Add(GetAttributeValue(bag._QQb._oOG,"1.2.840.113549.1.9.20"));
Certificates.Add(certificate);
}
} else if(bag._0dH._REf is Pkcs8KeyBag){
Pkcs8KeyBag keyBag=(Pkcs8KeyBag)(bag._0dH._REf);
if(Pbes2Oid.Equals(keyBag._tkc._ibc._PII)){
isPbes2=true;
}
PrivateKeyNames.Add(GetAttributeValue(bag._QQb._oOG,"1.2.840.113549.1.9.21"));
PrivateKeyIds.Add(GetAttributeValue(bag._QQb._oOG,"1.2.840.113549.1.9.20"));
// The key is decrypted and rebuilt, labelled PRIVATE KEY, passed through _PQG, and stored as text
// for LoadPemKey.
PrivateKeys.Add(StringUtil._PQG(StringUtil._ONe(DecryptPrivateKey(bag._0dH._REf._PTH()),"PRIVATE KEY")));
}
}
}
public bool IsPbes2(){
return isPbes2;
}
/// <summary>
/// Returns the first value of the first attribute with this OID whose element tag fits: tag 4 for
/// ...9.21, or tag 30 for ...9.20, which is decoded as UTF-16BE with trailing NUL characters
/// stripped. A missing attribute or a mismatched tag yields an empty string.
/// </summary>
private String GetAttributeValue(Common.ObjectList attributes,String oid){
for(int i=0;i<attributes.Count;i++){
AttributeEntry attribute=(AttributeEntry)(attributes[i]);
if(attribute._l4._PII.Equals(oid)){
AsnElement element=attribute._nEd._S5C(0);
byte[] value=element._aeh;
if(oid.Equals("1.2.840.113549.1.9.21")&&element._Nwh==4){
return (StringUtil._16c(value,0,value.Length)).ToString();
}
if(oid.Equals("1.2.840.113549.1.9.20")&&element._Nwh==30){
String name=StringUtil._wf(value,"UTF-16BE");
while(name.Length>0&&name[name.Length-1]==0){
name=StringUtil._Cad(name,0,name.Length-1);
}
return name;
}
}
}
return "";
}
/// <summary>
/// A non-empty password gets one attempt, and any error propagates. For "" or "\0", a failed
/// attempt or a result failing _BlC is retried with the other value, and the retry's bytes are used
/// only if they pass _BlC. Example: "" yields bytes failing _BlC and "\0" yields bytes passing it,
/// so the latter are returned. If the retry throws, the first error is rethrown as a MailException,
/// or the retry's own error if the first attempt did not throw.
/// </summary>
private byte[] Decrypt(byte[] data,EncryptionParameters parameters){
byte[] result=null;
Exception firstError=null;
try {
result=DecryptWithPassword(data,parameters);
} catch(Exception error) {
firstError=error;
if(!password.Equals("")&&!password.Equals("\0")){
throw error;
}
}
if(password.Equals("")||password.Equals("\0")){
if(result==null||!Asn1Node._BlC(result)){
String savedPassword=password;
try {
password=(password.Equals("")?"\0":"");
byte[] retried=DecryptWithPassword(data,parameters);
if(Asn1Node._BlC(retried)){
result=retried;
}
} catch(Exception retryError) {
if(firstError==null){
firstError=retryError;
}
if(firstError is MailException){
throw (MailException)firstError;
}
throw new MailException(firstError);
} finally 
{
password=savedPassword;
}
}
}
return result;
}
/// <summary>
/// PBES2 accepts only the PRF OID mapped here to hmacsha256 and the three listed ciphers; anything
/// else raises error 271 naming the OID. Salt, iteration count and IV come from the parameters and
/// go with the password to CertificateHelper.EncryptWithCipher.
/// </summary>
private byte[] DecryptWithPassword(byte[] data,EncryptionParameters parameters){
String algorithm=parameters._alj;
if(algorithm.Equals(Pbes2Oid)){
Pbes2Parameters pbes2=(Pbes2Parameters)parameters._H4g;
byte[] salt=pbes2._3Vi._4YF;
int iterations=pbes2._3Vi._mJf;
String prf=pbes2._3Vi._KVi._alj;
String cipher=pbes2._gqF._alj;
Asn1Node ivNode=new Asn1Node(pbes2._gqF._sb);
byte[] iv=ivNode._ly();
if(prf.Equals("1.2.840.113549.2.9")){
prf="hmacsha256";
} else {
throw new MailException(271,"Cannot open certificate store: The specified hash algorithm is not supported for PBES2, oid="+prf);
}
if(cipher.Equals("2.16.840.1.101.3.4.1.42")){
cipher="AES-256-CBC";
} else if(cipher.Equals("2.16.840.1.101.3.4.1.2")){
cipher="AES-128-CBC";
} else if(cipher.Equals("1.2.840.113549.3.7")){
cipher="DES-EDE3-CBC";
} else {
throw new MailException(271,"Cannot open certificate store: The specified encryption algorithm is not supported for PBES2, oid="+cipher);
}
return CertificateHelper.EncryptWithCipher(data,password,cipher,salt,false,prf,iterations,iv);
}
// PBES1 is refused with code 9999 whenever LicenseChecker._8vh is set.
if(LicenseChecker._8vh){
throw new MailException(9999,"PBES1 algorithm "+algorithm+" is not supported in FIPS mode.");
}
// keyBits is divided by 8 to get the derived key length: 40 gives 5 bytes, and 192 gives 24.
int keyBits=0;
if(algorithm.Equals("1.2.840.113549.1.12.1.1")){
keyBits=128;
} else if(algorithm.Equals("1.2.840.113549.1.12.1.2")){
keyBits=40;
} else if(algorithm.Equals("1.2.840.113549.1.12.1.3")){
keyBits=192;
} else if(algorithm.Equals("1.2.840.113549.1.12.1.4")){
keyBits=128;
} else if(algorithm.Equals("1.2.840.113549.1.12.1.5")){
keyBits=128;
} else if(algorithm.Equals("1.2.840.113549.1.12.1.6")){
keyBits=40;
}
PbeParameters pbeParameters=(PbeParameters)parameters._H4g;
// The deriver uses SHA1 and the password; the key and an 8-byte IV are derived from the same
// pbeParameters._loH value.
PasswordDeriver deriver=new PasswordDeriver();
deriver._VOd(pbeParameters._N5);
deriver._0d("SHA1");
deriver._2TG(password);
try {
byte[] key=deriver._XBe(pbeParameters._loH,keyBits/8);
byte[] vector=deriver._hjH(pbeParameters._loH,8);
CryptoProvider provider=new CryptoProvider();
String cipherName="";
if(algorithm.Equals("1.2.840.113549.1.12.1.1")||algorithm.Equals("1.2.840.113549.1.12.1.2")){
cipherName="rc4";
} else if(algorithm.Equals("1.2.840.113549.1.12.1.3")||algorithm.Equals("1.2.840.113549.1.12.1.4")){
cipherName="tripledes";
} else if(algorithm.Equals("1.2.840.113549.1.12.1.5")||algorithm.Equals("1.2.840.113549.1.12.1.6")){
cipherName="rc2";
} else {
return LicenseChecker.Empty;
}
provider.InitializeSymmetric(cipherName,key,vector,true,CipherMode.CBC,PaddingMode.PKCS7);
return provider.DecryptSymmetric(data,0,data.Length,true);
} catch(Exception error) {
if((error is MailException)&&((MailException)error).GetErrorCode()==9999){
throw (MailException)error;
}
if((error is System.Security.Cryptography.CryptographicException)&&error.Message.Equals("Bad Data.\r\n")){
throw new MailException(500,"Private key could not be parsed.");
}
if(error.InnerException!=null&&error.InnerException.Message.Contains("This implementation is not part of the Windows Platform FIPS validated cryptographic algorithms.")){
throw new MailException(9999,"Platform error: "+error.InnerException.Message);
}
throw new MailException(error,271,"Cannot open certificate store: The specified password is not correct.");
}
}
/// <summary>
/// Returns the key text of the first private key whose name equals name, or an empty string when
/// none does.
/// </summary>
public String GetKeyByName(String name){
for(int i=0;i<PrivateKeyNames.Count;i++){
if(((String)(PrivateKeyNames[i])).Equals(name)){
return (String)(PrivateKeys[i]);
}
}
return "";
}
/// <summary>
/// Decrypts an EncryptedPrivateKeyInfo and parses the result; any parse failure becomes error 500.
/// It then records the algorithm OID in keyAlgorithmOid and rebuilds the structure according to
/// that OID; unrecognized OIDs return null.
/// </summary>
private byte[] DecryptPrivateKey(byte[] encrypted) {
byte[] decrypted=null;
if(encrypted!=null){
EncryptedPrivateKeyInfo info=new EncryptedPrivateKeyInfo();
info._l8g(new AsnParser(encrypted));
decrypted=Decrypt(info._JHf,info._ORB);
}
PrivateKeyInfoDocument document=new PrivateKeyInfoDocument();
try {
document._ndg(decrypted);
} catch(Exception) {
throw new MailException(500,"Private key could not be parsed.");
}
keyAlgorithmOid=document._gdi._ibc._PII;
// The 1.2.840.113549.1.1.1 branch builds a fresh structure holding only version 0, the OID and the
// key bytes, so any algorithm parameters are dropped. The next two branches keep the whole
// algorithm identifier.
if(keyAlgorithmOid.Equals("1.2.840.113549.1.1.1")){
byte[] rsaKey=StringUtil._cQH(document._YDh._aeh);
document=new PrivateKeyInfoDocument();
document._q2b._5pC=0;
document._gdi._ibc._PII=keyAlgorithmOid;
document._YDh._aeh=rsaKey;
return StringUtil._cQH(document._PTH());
} else if(keyAlgorithmOid.Equals("1.2.840.10040.4.1")){
byte[] dsaKey=StringUtil._cQH(document._YDh._aeh);
return StringUtil._cQH(new PrivateKeyInfoDocument(){_q2b={_5pC=0},_gdi=document._gdi,_YDh={_aeh=dsaKey}}._PTH());
} else if(keyAlgorithmOid.Equals("1.2.840.10045.2.1")){
byte[] ecKey=StringUtil._cQH(document._YDh._aeh);
return StringUtil._cQH(new PrivateKeyInfoDocument(){_q2b={_5pC=0},_gdi=document._gdi,_YDh={_aeh=ecKey}}._PTH());
} else if(keyAlgorithmOid.Equals("1.3.101.112")||keyAlgorithmOid.Equals("1.3.101.113")){
byte[] edKey=StringUtil._cQH(document._YDh._aeh);
PrivateKeyInfoDocument edDocument=new PrivateKeyInfoDocument();
edDocument._q2b._5pC=1;
edDocument._gdi=document._gdi;
edDocument._YDh._aeh=edKey;
if(document._4EA==null||document._4EA.Length==0){
AlgorithmParameters edParameters=new AlgorithmParameters();
edParameters._QRf(document._gdi._ibc._PII);
Asn1Node keyNode=new Asn1Node(edKey);
edParameters._nXI=keyNode._ly();
edParameters._KCg();
Asn1Node publicNode=new Asn1Node();
publicNode._DYi(edParameters._diF,129);
document._4EA=publicNode._yXg();
}
edDocument._4EA=document._4EA;
return StringUtil._cQH(edDocument._PTH());
} else if(keyAlgorithmOid.Equals("1.3.101.110")||keyAlgorithmOid.Equals("1.3.101.111")){
byte[] xKey=StringUtil._cQH(document._YDh._aeh);
PrivateKeyInfoDocument xDocument=new PrivateKeyInfoDocument();
xDocument._q2b._5pC=1;
xDocument._gdi=document._gdi;
xDocument._YDh._aeh=xKey;
if(document._4EA==null||document._4EA.Length==0){
AlgorithmParameters xParameters=new AlgorithmParameters();
xParameters._QRf(document._gdi._ibc._PII);
Asn1Node keyNode=new Asn1Node(xKey);
xParameters._nXI=keyNode._ly();
xParameters._KCg();
Asn1Node publicNode=new Asn1Node();
publicNode._DYi(xParameters._diF,129);
document._4EA=publicNode._yXg();
}
xDocument._4EA=document._4EA;
return StringUtil._cQH(xDocument._PTH());
}
return null;
}
}
}
