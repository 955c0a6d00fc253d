/*
 * Holds a list of StoreEntry items and exposes one of them as the current entry, which is either
 * the one chosen by SelectBySubject or the first entry by default. LoadFromBytes passes the input
 * to CertificateHelper.ParseInputData, together with this collection and the password buffer.
 * Certificate and key getters, the Has* probes and the Export* methods all go through
 * GetCurrentEntry, so their results follow the selection held in selectedIndex.
 * PairKeysWithCertificates merges standalone key entries into certificate entries and moves the
 * merged entries to the front, which changes which entry is first.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace TlsHandshake
{
internal class CertificateCollection
{
/// <summary>
/// Takes the certificate from the first non-null slot in the order Archive, Pair, CertificateBag,
/// ShroudedKey, EncryptedBag, then Certificate. This order differs from GetActiveKey, which checks
/// Key first and checks Certificate before ShroudedKey.
/// </summary>
public CertificateData GetCurrentCertificate(){
StoreEntry entry=GetCurrentEntry();
if(entry==null){
return null;
}
if(entry.Archive!=null){
return entry.Archive.Certificate;
}
if(entry.Pair!=null){
return entry.Pair.Certificate;
}
if(entry.CertificateBag!=null){
return entry.CertificateBag._mvE;
}
if(entry.ShroudedKey!=null){
return entry.ShroudedKey._8Fb;
}
if(entry.EncryptedBag!=null){
return entry.EncryptedBag._XVj;
}
return entry.Certificate;
}
public void SelectBySubject(string subject){
// The selection is reset before any check. A null, empty or "*" subject, or an empty store,
// therefore leaves GetCurrentEntry falling back to the first entry, while selectedSubject still
// records the subject.
selectedIndex=-1;
selectedSubject=subject;
if(subject==null||subject.Length==0||subject.Equals("*")||entries.Count==0){
return;
}
Common.ObjectList subjects;
// With a single entry the search runs inside its container. The matched certificate replaces the
// container's current one, selectedIndex stays -1, and the entry itself stays current. For an
// archive, the private key whose name equals the matched certificate's name is also loaded.
if(entries.Count==1){
if(((StoreEntry)entries[0]).Archive!=null){
Pkcs12Archive archive=((StoreEntry)entries[0]).Archive;
int archiveIndex=CertificateHelper.FindCertificateIndex(archive.Certificates,subject);
if(archiveIndex>=0){
archive.Certificate=new CertificateData((ExtendedCertificateOrCertificate)archive.Certificates[archiveIndex]);
if(!StringUtil._Hch((string)archive.CertificateNames[archiveIndex])){
CertificateHelper.LoadPemKey(archive.Key,archive.GetKeyByName((string)archive.CertificateNames[archiveIndex]));
}
} else {
throw new MailException(271,"No certificate in the store matches the given subject.");
}
}
if(((StoreEntry)entries[0]).CertificateBag!=null){
Pkcs7Data bag=((StoreEntry)entries[0]).CertificateBag;
int bagIndex=CertificateHelper.FindCertificateIndex(bag._djf,subject);
if(bagIndex>=0){
bag._mvE=new CertificateData((ExtendedCertificateOrCertificate)bag._djf[bagIndex]);
} else {
throw new MailException(271,"No certificate in the store matches the given subject.");
}
}
if(((StoreEntry)entries[0]).EncryptedBag!=null){
BcfksData encrypted=((StoreEntry)entries[0]).EncryptedBag;
int encryptedIndex=CertificateHelper.FindCertificateIndex(encrypted._9sC,subject);
if(encryptedIndex>=0){
encrypted._XVj=new CertificateData((ExtendedCertificateOrCertificate)encrypted._9sC[encryptedIndex]);
CertificateHelper.LoadPemKey(encrypted._fpB,(string)encrypted._Ted[encryptedIndex]);
}
}
return;
}
// With several entries, each populated slot adds one subject. A Key-only entry, or a ShroudedKey
// without a certificate, adds null so it holds a position without a subject. The position found is
// stored in selectedIndex, which GetCurrentEntry uses directly as an index into entries.
subjects=new Common.ObjectList();
for(int i=0;i<entries.Count;i++){
StoreEntry entry=(StoreEntry)entries[i];
if(entry.Archive!=null){
subjects.Add(entry.Archive.Certificate._s6I);
}
if(entry.Pair!=null){
subjects.Add(entry.Pair.Certificate._s6I);
}
if(entry.CertificateBag!=null){
subjects.Add(entry.CertificateBag._mvE._s6I);
}
if(entry.Certificate!=null){
subjects.Add(entry.Certificate._s6I);
}
if(entry.Key!=null){
subjects.Add(null);
}
if(entry.ShroudedKey!=null){
subjects.Add(entry.ShroudedKey._8Fb!=null?entry.ShroudedKey._8Fb._s6I:null);
}
if(entry.EncryptedBag!=null){
subjects.Add(entry.EncryptedBag._XVj._s6I);
}
}
selectedIndex=CertificateHelper.FindCertificateIndex(subjects,subject);
if(selectedIndex<0){
throw new MailException(271,"No certificate in the store matches the given subject.");
}
}
public byte[] GetCurrentArchiveBytes(){
if(HasArchiveEntry()){
return GetCurrentEntry().Archive.Data;
}
return LicenseChecker.Empty;
}
public byte[] GetCurrentCertificateBytes(){
if(GetCurrentCertificate()!=null){
return GetCurrentCertificate()._jSj();
}
return LicenseChecker.Empty;
}
public byte[] GetEncodedData(){
return encodedData;
}
public string GetEncodedText(){
return encodedText;
}
public int GetLoadFlags(){
return loadFlags;
}
public bool IsEmpty(){
return entries.Count==0;
}
public bool HasArchiveEntry(){
return GetCurrentEntry()!=null&&GetCurrentEntry().Archive!=null;
}
public bool HasPbes2Archive(){
return HasArchiveEntry()&&GetCurrentEntry().Archive.IsPbes2();
}
public bool HasKeyCertPair(){
return GetCurrentEntry()!=null&&GetCurrentEntry().Pair!=null;
}
public bool HasCertificateBag(){
return GetCurrentEntry()!=null&&GetCurrentEntry().CertificateBag!=null;
}
public bool HasCertificateOnly(){
return GetCurrentEntry()!=null&&GetCurrentEntry().Certificate!=null;
}
public bool HasKeyOnly(){
return GetCurrentEntry()!=null&&GetCurrentEntry().Key!=null;
}
public bool HasShroudedKey(){
return GetCurrentEntry()!=null&&GetCurrentEntry().ShroudedKey!=null;
}
public bool HasEncryptedBag(){
return GetCurrentEntry()!=null&&GetCurrentEntry().EncryptedBag!=null;
}
/// <summary>
/// The key-type probes and the Export methods all act on GetActiveKey, so they reflect the current
/// entry. Each Export method throws error 288 when no key is present or the key is of another type.
/// </summary>
public bool HasRsaKey(){
return GetActiveKey()!=null&&GetActiveKey()._kbd();
}
public bool HasDsaKey(){
return GetActiveKey()!=null&&GetActiveKey()._DlF();
}
public bool HasEcdsaKey(){
return GetActiveKey()!=null&&GetActiveKey()._HUC();
}
public bool HasEdDsaKey(){
return GetActiveKey()!=null&&GetActiveKey()._k6();
}
public bool HasPrivateKey(){
return GetActiveKey()!=null&&GetActiveKey()._5bJ();
}
public RSAParameters ExportRsaPublicKey(){
if(!HasRsaKey()){
throw new MailException(288,"Cannot export RSA key.");
}
return GetActiveKey()._kAE();
}
public RSAParameters ExportRsaPrivateKey(){
if(!HasRsaKey()){
throw new MailException(288,"Cannot export RSA key.");
}
return GetActiveKey()._6cJ();
}
public DSAParameters ExportDsaPublicKey(){
if(!HasDsaKey()){
throw new MailException(288,"Cannot export DSA key.");
}
return GetActiveKey()._JEf();
}
public DSAParameters ExportDsaPrivateKey(){
if(!HasDsaKey()){
throw new MailException(288,"Cannot export DSA key.");
}
return GetActiveKey()._Ide();
}
public AlgorithmParameters ExportEcdsaPublicKey(){
if(!HasEcdsaKey()){
throw new MailException(288,"Cannot export ECDSA key.");
}
return GetActiveKey()._PzB();
}
public AlgorithmParameters ExportEcdsaPrivateKey(){
if(!HasEcdsaKey()){
throw new MailException(288,"Cannot export ECDSA key.");
}
return GetActiveKey()._3yD();
}
public AlgorithmParameters ExportEdDsaPublicKey(){
if(!HasEdDsaKey()){
throw new MailException(288,"Cannot export EdDSA key.");
}
return GetActiveKey()._lMA();
}
public AlgorithmParameters ExportEdDsaPrivateKey(){
if(!HasEdDsaKey()){
throw new MailException(288,"Cannot export EdDSA key.");
}
return GetActiveKey()._34c();
}
/// <summary>
/// Looks for a key in the order Key, Archive (its loaded key, else its certificate's key), Pair,
/// CertificateBag, Certificate, ShroudedKey, EncryptedBag. An entry with several slots set yields
/// the first key in this order.
/// </summary>
public KeyMaterial2 GetActiveKey(){
if(HasKeyOnly()){
return GetCurrentEntry().Key;
}
if(HasArchiveEntry()){
return GetCurrentEntry().Archive.GetKey();
}
if(HasKeyCertPair()){
return GetCurrentEntry().Pair.Key;
}
if(HasCertificateBag()){
return GetCurrentEntry().CertificateBag._mvE._rnF;
}
if(HasCertificateOnly()){
return GetCurrentEntry().Certificate._rnF;
}
if(HasShroudedKey()){
return GetCurrentEntry().ShroudedKey._b1j;
}
if(HasEncryptedBag()){
return GetCurrentEntry().EncryptedBag._fpB;
}
return null;
}
/// <summary>
/// Returns the collection to its constructed state; this also clears the password buffer through
/// _KXf and drops the selection.
/// </summary>
public void Clear(){
entries.Clear();
selectedSubject="";
encodedData=LicenseChecker.Empty;
encodedText="";
passwordBuffer._KXf();
selectedIndex=-1;
}
public void LoadFromEncodedText(string text){
LoadFromBytes(StringUtil._SE(text),true,"");
}
/// <summary>
/// One-element arrays act as output parameters for ParseInputData. When it reports the input as a
/// file path, the bytes are turned into text and kept in encodedText, and the file's bytes become
/// encodedData; otherwise the input bytes themselves are kept.
/// </summary>
public void LoadFromBytes(byte[] data,bool encoded,string password){
int[] flags=new int[1];
bool[] isFilePath=new bool[1];
CertificateHelper.ParseInputData(this,data,encoded,password,passwordBuffer,isFilePath,flags);
loadFlags=flags[0];
if(isFilePath[0]){
encodedText=StringUtil._JM(data);
encodedData=CertificateHelper.ReadFileBytes(encodedText);
} else {
encodedData=data;
}
}
public void AddEntry(StoreEntry entry){
entries.Add(entry);
}
public void AddKey(KeyMaterial2 key){
StoreEntry entry=new StoreEntry();
entry.Key=key;
entries.Add(entry);
}
/// <summary>
/// Only entries holding a standalone Key are checked. The first one whose _f2G() name equals name
/// is removed, and any later duplicates stay.
/// </summary>
public void RemoveKey(string name){
for(int i=0;i<entries.Count;i++){
StoreEntry entry=(StoreEntry)entries[i];
if(entry.Key!=null&&entry.Key._f2G().Equals(name)){
entries.RemoveAt(i);
return;
}
}
}
public KeyMaterial2 FindKey(string name){
for(int i=0;i<entries.Count;i++){
StoreEntry entry=(StoreEntry)entries[i];
if(entry.Key!=null&&entry.Key._f2G().Equals(name)){
return entry.Key;
}
}
return null;
}
/// <summary>
/// Each entry contributes through its first matching branch only, in the order Archive,
/// CertificateBag, Certificate, Pair, ShroudedKey with a certificate, EncryptedBag, then a Key
/// carrying a "JWK-CertChain" property. Container contents are wrapped in new CertificateData
/// objects, whereas Certificate and Pair certificates are returned as the stored instances.
/// </summary>
public Common.ObjectList GetCertificates(){
Common.ObjectList certificates=new Common.ObjectList();
for(int i=0;i<entries.Count;i++){
StoreEntry entry=(StoreEntry)entries[i];
if(entry.Archive!=null){
for(int j=0;j<entry.Archive.Certificates.Count;j++){
certificates.Add(new CertificateData((ExtendedCertificateOrCertificate)entry.Archive.Certificates[j]));
}
} else if(entry.CertificateBag!=null){
for(int j=0;j<entry.CertificateBag._djf.Count;j++){
certificates.Add(new CertificateData((ExtendedCertificateOrCertificate)entry.CertificateBag._djf[j]));
}
} else if(entry.Certificate!=null){
certificates.Add(entry.Certificate);
} else if(entry.Pair!=null){
certificates.Add(entry.Pair.Certificate);
} else if(entry.ShroudedKey!=null&&entry.ShroudedKey._8Fb!=null){
certificates.Add(entry.ShroudedKey._8Fb);
} else if(entry.EncryptedBag!=null){
for(int j=0;j<entry.EncryptedBag._9sC.Count;j++){
certificates.Add(new CertificateData((ExtendedCertificateOrCertificate)entry.EncryptedBag._9sC[j]));
}
} else if(entry.Key!=null&&NetworkHelpers.SyncContains(entry.Key._unf,"JWK-CertChain")){
// The chain is a string array, and each element is read as PEM data labelled CERTIFICATE.
string[] chain=(string[])NetworkHelpers.SyncGet(entry.Key._unf,"JWK-CertChain");
for(int j=0;j<chain.Length;j++){
certificates.Add(new CertificateData(CertificateHelper.GetPemData(chain[j],"CERTIFICATE")));
}
}
}
return certificates;
}
public string GetPassword(){
return passwordBuffer._3aF();
}
/// <summary>
/// Only archives are affected: an archive whose Load found no key sharing a certificate's name
/// receives its first private key.
/// </summary>
public void EnsureKeyAssigned(){
if(HasArchiveEntry()){
GetCurrentEntry().Archive.AssignDefaultKey();
}
}
/// <summary>
/// For each entry whose Key passes _5bJ, every Certificate-only entry whose key passes _FPb against
/// the key's _jyh() result becomes a Pair entry, and its index is recorded. The key entries stay in
/// the list. A paired certificate no longer has Certificate set, so it cannot be matched twice.
/// </summary>
public bool PairKeysWithCertificates(){
StringList paired=new StringList();
for(int i=0;i<entries.Count;i++){
if(GetEntry(i).Key!=null&&GetEntry(i).Key._5bJ()){
KeyMaterial2 publicKey=GetEntry(i).Key._jyh();
for(int j=0;j<entries.Count;j++){
if(GetEntry(j).Certificate!=null&&GetEntry(j).Certificate._rnF._FPb(publicKey)){
KeyCertPair pair=new KeyCertPair();
pair.Key=GetEntry(i).Key;
pair.Certificate=GetEntry(j).Certificate;
GetEntry(j).Pair=pair;
GetEntry(j).Certificate=null;
paired._oc(j);
}
}
}
}
// Moves the paired entries to the front by walking the recorded indices backwards. Each entry
// already moved from a higher index has shifted this one up by one, hence the increment. Example:
// with paired [2,5], x5 moves to 0, then x2 is found at 3 and moved, giving x2, x5, x0, x1, and so
// on.
for(int k=paired._4F()-1;k>=0;k--){
int index=paired._WEA(k);
for(int m=k+1;m<paired._4F();m++){
if(paired._WEA(m)>paired._WEA(k)){
index++;
}
}
StoreEntry entry=GetEntry(index);
entries.RemoveAt(index);
entries._S0(entry,0);
}
return paired._4F()>0;
}
/// <summary>
/// An out-of-range selectedIndex, including the -1 left by SelectBySubject's early returns, falls
/// back to the first entry; an empty list gives null.
/// </summary>
private StoreEntry GetCurrentEntry(){
if(selectedIndex>=0&&selectedIndex<entries.Count){
return (StoreEntry)entries[selectedIndex];
}
if(entries.Count<=0){
return null;
}
return (StoreEntry)entries[0];
}
private StoreEntry GetEntry(int index){
return (StoreEntry)entries[index];
}
/// <summary>
/// Items are StoreEntry objects, cast on every read.
/// </summary>
private Common.ObjectList entries=new Common.ObjectList();
private string selectedSubject="";
private byte[] encodedData=LicenseChecker.Empty;
private string encodedText="";
private TextBuffer passwordBuffer=new TextBuffer();
/// <summary>
/// -1 means no explicit selection; a non-negative value comes only from the multi-entry search in
/// SelectBySubject.
/// </summary>
private int selectedIndex=-1;
/// <summary>
/// Holds the flag value ParseInputData reported on the last load; it is -1 until something is
/// loaded.
/// </summary>
private int loadFlags=-1;
}
}
