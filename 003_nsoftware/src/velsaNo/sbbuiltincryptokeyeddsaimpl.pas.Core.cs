/*
 * Holds one EdDSA key pair as raw byte arrays: a public part and a secret part, each 32 bytes for
 * Ed25519 or 57 bytes for Ed448. Parts arrive through Generate, the Import methods or SetKeyProp,
 * and leave through the Export methods, GetKeyProp and Clone. GetIsValid caches its verdict in
 * FValidityChecked and FValidityResult, so each method that changes a key part or the strict flag
 * clears that cache. EdDSAKeyMetaClass lets the provider create instances of this key through a
 * factory.
 */
namespace velsaNo {
internal sealed class TElBuiltInEdDSACryptoKey:SBCryptoProvBuiltIn.TElBuiltInCryptoKey{
internal byte[]FPublicKey;
internal byte[]FSecretKey;
/// <summary>
/// When true, ExportSecret copies the secret as stored; when false, it writes the secret behind a
/// two-byte header.
/// </summary>
internal bool FSecretEncoded;
/// <summary>
/// When set, GetIsValid also derives the public key from the secret and requires the two to match.
/// </summary>
internal bool FStrictValidation;
/// <summary>
/// Cache flag for GetIsValid; FValidityResult is meaningful only while this is true.
/// </summary>
internal bool FValidityChecked;
internal bool FValidityResult;
protected internal override bool GetIsPublic(){
// A null or empty public part yields false, as does any length other than the Ed25519 or Ed448
// size.
return(this.FPublicKey!=null?this.FPublicKey.Length:0)==32?true:((this.FPublicKey!=null?this.FPublicKey.Length:0)==57?true:false);
}
protected internal override bool GetIsSecret(){
return(this.FSecretKey!=null?this.FSecretKey.Length:0)==32?true:((this.FSecretKey!=null?this.FSecretKey.Length:0)==57?true:false);
}
protected internal override bool GetIsExportable()=>true;
protected internal override bool GetIsPersistent()=>false;
/// <summary>
/// Each non-empty part must be 32 or 57 bytes, and when both are present their lengths must agree;
/// an empty part passes. For example, a 32-byte public part with a 57-byte secret part fails at the
/// length match, before any strict check runs.
/// </summary>
protected internal override bool GetIsValid(){
if(this.FValidityChecked)return this.FValidityResult;
byte[]derived=null;
bool valid=true;
if((this.FPublicKey!=null?this.FPublicKey.Length:0)>0&&valid)valid=(this.FPublicKey!=null?this.FPublicKey.Length:0)==32?true:((this.FPublicKey!=null?this.FPublicKey.Length:0)==57?true:false);
if((this.FSecretKey!=null?this.FSecretKey.Length:0)>0&&valid){
valid=(this.FSecretKey!=null?this.FSecretKey.Length:0)==32?true:((this.FSecretKey!=null?this.FSecretKey.Length:0)==57?true:false);
if((this.FPublicKey!=null?this.FPublicKey.Length:0)>0&&valid)valid=(this.FSecretKey!=null?this.FSecretKey.Length:0)==(this.FPublicKey!=null?this.FPublicKey.Length:0);
}
// Strict mode only applies when both parts are present; for a 32-byte pair the secret is run
// through Ed25519 derivation and the result is compared byte for byte with the stored public key.
if(valid&&this.FStrictValidation&&(this.FPublicKey!=null?this.FPublicKey.Length:0)>0&&(this.FSecretKey!=null?this.FSecretKey.Length:0)>0){
if((this.FPublicKey!=null?this.FPublicKey.Length:0)==32){
SBUtils.__Global.SetLength(ref derived,32);
SBEdDSA.__Global.Ed25519_DerivePublicFromPrivateKey(this.FSecretKey,derived);
valid=SBBufferUtils.__Global.CompareMem(this.FPublicKey,derived);
}else if((this.FPublicKey!=null?this.FPublicKey.Length:0)==57){
SBUtils.__Global.SetLength(ref derived,57);
SBEdDSA.__Global.Ed448_DerivePublicFromPrivateKey(this.FSecretKey,derived);
valid=SBBufferUtils.__Global.CompareMem(this.FPublicKey,derived);
}else valid=false;
}
// The result is cached until a mutator clears FValidityChecked.
this.FValidityResult=valid;
this.FValidityChecked=true;
return valid;
}
protected internal override int GetAlgorithm()=>29707;
protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()=>null;
public TElBuiltInEdDSACryptoKey(SBCryptoProv.TElCustomCryptoProvider provider):base(provider){
this.FStrictValidation=false;
// Reset empties both key parts and the validity cache, so a new key starts with no material.
this.Reset();
}
public override void Destroy(){
// Key buffers are released before the base object is torn down.
SBUtils.__Global.ReleaseArray(ref this.FPublicKey);
SBUtils.__Global.ReleaseArray(ref this.FSecretKey);
base.Destroy();
}
public override void Reset(){
base.Reset();
SBUtils.__Global.SetLength(ref this.FPublicKey,0);
SBUtils.__Global.SetLength(ref this.FSecretKey,0);
this.FSecretEncoded=false;
this.FValidityChecked=false;
this.FValidityResult=false;
}
public override void Generate(int bits,SBCryptoProv.TElCPParameters parameters=null,SBTypes.TSBProgressFunc progressFunc=null,object data=null){
TElBuiltInEdDSACryptoKey key=this;
if(parameters!=null){
// Each parameter is applied through SetKeyProp; with Count 0 the bound is -1 and the loop is
// skipped.
int bound=parameters.Count-1;
int i=0;
if(i<=bound){
bound++;
do{
key.SetKeyProp(parameters.get_OIDs(i),parameters[i]);
i++;
}while(i!=bound);
}
}
// Any key parts set through the parameters are discarded here, so in practice only non-key
// properties such as strict validation carry over into the generated key.
SBUtils.__Global.SetLength(ref key.FPublicKey,0);
SBUtils.__Global.SetLength(ref key.FSecretKey,0);
key.FValidityChecked=false;
key.FValidityResult=false;
// Because PlatformKeyGenerationSupported returns false, this reduces to UsePlatformKeyGeneration
// and not RollbackToBuiltInKeyGeneration. With platform generation requested and rollback off,
// ExternalGenerate runs and throws; with rollback on, the built-in generator is used.
bool useExternal=key.FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider?((key.FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration&&(!key.PlatformKeyGenerationSupported()?!((key.FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration:true):false;
// Bits 256 selects 32-byte Ed25519 buffers and 456 selects 57-byte Ed448 buffers; any other size
// throws.
if(bits==256){
SBUtils.__Global.SetLength(ref key.FPublicKey,32);
SBUtils.__Global.SetLength(ref key.FSecretKey,32);
if(useExternal)key.ExternalGenerate(bits,ref key.FPublicKey,ref key.FSecretKey);
else SBEdDSA.__Global.Ed25519_GenerateKeys(key.FPublicKey,key.FSecretKey);
}else if(bits==456){
SBUtils.__Global.SetLength(ref key.FPublicKey,57);
SBUtils.__Global.SetLength(ref key.FSecretKey,57);
if(useExternal)key.ExternalGenerate(bits,ref key.FPublicKey,ref key.FSecretKey);
else SBEdDSA.__Global.Ed448_GenerateKeys(key.FPublicKey,key.FSecretKey);
}else throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095,"Key generation failed");
}
public override void ImportPublic(byte[]buffer,int offset,int size,SBCryptoProv.TElCPParameters parameters=null){
this.FValidityChecked=false;
this.FValidityResult=false;
// Only the raw 32- or 57-byte forms are accepted; the bytes are copied, so the caller's buffer can
// be reused afterwards.
if(size!=57&&size!=32)throw new SBCryptoProv.EElCryptoKeyError(88070,"Invalid public key");
this.FPublicKey=SBBufferUtils.__Global.CloneArrayPtr(buffer,offset,size);
}
public override void ImportSecret(byte[]buffer,int offset,int size,SBCryptoProv.TElCPParameters parameters=null){
this.FValidityChecked=false;
this.FValidityResult=false;
// Accepts the wrapped form that ExportSecret writes: byte 4, then a length byte equal to size
// minus 2. For example, a 34-byte input starting with 4, 32 yields a 32-byte secret. Any other
// input must be a raw 32- or 57-byte secret.
if((size==59||size==34)&&buffer[offset]==4&&buffer[offset+1]==size-2){
this.FSecretKey=SBBufferUtils.__Global.CloneArray(buffer,offset+2,size-2);
this.FSecretEncoded=false;
}else{
if(size!=57&&size!=32)throw new SBCryptoProv.EElCryptoKeyError(88070,"Invalid secret key");
this.FSecretKey=SBBufferUtils.__Global.CloneArrayPtr(buffer,offset,size);
this.FSecretEncoded=false;
}
}
public override void ExportPublic(ref byte[]buffer,int offset,ref int size,SBCryptoProv.TElCPParameters parameters=null){
// A size of 0 is a length query: it reports the needed length and copies nothing, so callers ask
// first and then call again with a large enough buffer.
if(size==0)size=this.FPublicKey!=null?this.FPublicKey.Length:0;
else{
if(size<(this.FPublicKey!=null?this.FPublicKey.Length:0))throw new SBCryptoProv.EElCryptoKeyError(88080,"Buffer too small");
size=this.FPublicKey!=null?this.FPublicKey.Length:0;
SBBufferUtils.__Global.SBMove(this.FPublicKey,0,buffer,offset,size);
}
}
public override void ExportSecret(ref byte[]buffer,int offset,ref int size,SBCryptoProv.TElCPParameters parameters=null){
// A non-empty secret that is not flagged as encoded needs two extra bytes for the header, so a
// 32-byte secret needs 34 and a 57-byte secret needs 59. An empty secret needs 0 and nothing is
// written.
int needed=this.FSecretKey!=null?this.FSecretKey.Length:0;
if(!this.FSecretEncoded&&needed>0)needed+=2;
if(needed>127)needed=0;
if(size==0)size=needed;
else{
if(size<needed)throw new SBCryptoProv.EElCryptoKeyError(88080,"Buffer too small");
size=needed;
if(this.FSecretEncoded)SBBufferUtils.__Global.SBMove(this.FSecretKey,0,buffer,offset,size);
else if((this.FSecretKey!=null?this.FSecretKey.Length:0)>0){
// The header mirrors what ImportSecret recognises: byte 4 followed by the secret length.
buffer[offset+0]=4;
buffer[offset+1]=(byte)(this.FSecretKey!=null?this.FSecretKey.Length:0);
SBBufferUtils.__Global.SBMove(this.FSecretKey,0,buffer,offset+2,this.FSecretKey!=null?this.FSecretKey.Length:0);
}
}
}
public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters=null){
// The copy shares the provider and also inherits the cached validity verdict, which still applies
// because the key bytes are identical.
TElBuiltInEdDSACryptoKey result=new TElBuiltInEdDSACryptoKey(this.FCryptoProvider);
result.FStrictValidation=this.FStrictValidation;
result.FPublicKey=SBBufferUtils.__Global.CloneArray(this.FPublicKey);
result.FSecretKey=SBBufferUtils.__Global.CloneArray(this.FSecretKey);
result.FValidityChecked=this.FValidityChecked;
result.FValidityResult=this.FValidityResult;
return result;
}
public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters=null){
SBCryptoProv.TElCustomCryptoKey result=this.Clone(parameters);
(result as TElBuiltInEdDSACryptoKey).ClearSecret();
return result;
}
public override void ClearPublic(){
SBUtils.__Global.SetLength(ref this.FPublicKey,0);
this.FValidityChecked=false;
this.FValidityResult=false;
}
public override void ClearSecret(){
SBUtils.__Global.SetLength(ref this.FSecretKey,0);
this.FValidityChecked=false;
this.FValidityResult=false;
}
public override byte[]GetKeyProp(byte[]propID,byte[]defaultValue=null){
// The result starts as a copy of defaultValue, or an empty array; for the public and secret
// properties an empty part leaves this default in place.
byte[]result=defaultValue!=null&&(defaultValue!=null?defaultValue.Length:0)>0?SBBufferUtils.__Global.CloneArray(defaultValue):SBUtils.__Global.EmptyArray();
if(SBBufferUtils.__Global.CompareContent(propID,SBCryptoProv.__Global.SB_KEYPROP_EDDSA_STRICT_VALIDATION))result=SBCryptoProvUtils.__Global.GetBufferFromBool(this.FStrictValidation);
else if(SBBufferUtils.__Global.CompareContent(propID,SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY)){
if((this.FPublicKey!=null?this.FPublicKey.Length:0)>0)result=SBBufferUtils.__Global.CloneArray(this.FPublicKey);
}else if(SBBufferUtils.__Global.CompareContent(propID,SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY)){
if((this.FSecretKey!=null?this.FSecretKey.Length:0)>0)result=SBBufferUtils.__Global.CloneArray(this.FSecretKey);
}else result=base.GetKeyProp(propID,defaultValue);
return result;
}
public override void SetKeyProp(byte[]propID,byte[]value){
// Any property change may alter the key material or the strict flag, so the validity cache is
// dropped up front.
this.FValidityChecked=false;
this.FValidityResult=false;
if(SBBufferUtils.__Global.CompareContent(propID,SBCryptoProv.__Global.SB_KEYPROP_EDDSA_STRICT_VALIDATION)){
bool strict=SBCryptoProvUtils.__Global.GetBoolFromBuffer(value,false);
if(strict&&!this.FStrictValidation){
this.FValidityChecked=false;
this.FValidityResult=false;
}
this.FStrictValidation=strict;
}else if(SBBufferUtils.__Global.CompareContent(propID,SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY))this.FPublicKey=SBBufferUtils.__Global.CloneArray(value);
else if(SBBufferUtils.__Global.CompareContent(propID,SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY))this.FSecretKey=SBBufferUtils.__Global.CloneArray(value);
else base.SetKeyProp(propID,value);
}
public override bool AsyncOperationFinished()=>false;
public override bool Equals(SBCryptoProv.TElCustomCryptoKey source,bool publicOnly,SBCryptoProv.TElCPParameters parameters=null){
byte[]buffer=null;
bool result=false;
try{
TElBuiltInEdDSACryptoKey key=this;
// Keys are equal only when the algorithms match and the public parts, and unless publicOnly is
// set the secret parts, are byte-identical. Two empty parts count as equal.
if(key.Algorithm==source.Algorithm){
buffer=source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY,null);
result=(key.FPublicKey!=null?key.FPublicKey.Length:0)==(buffer!=null?buffer.Length:0)&&SBBufferUtils.__Global.CompareMem(key.FPublicKey,0,buffer,0,key.FPublicKey!=null?key.FPublicKey.Length:0);
if(!publicOnly){
buffer=source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY,null);
result=result&&(key.FSecretKey!=null?key.FSecretKey.Length:0)==(buffer!=null?buffer.Length:0)&&SBBufferUtils.__Global.CompareMem(key.FSecretKey,0,buffer,0,key.FSecretKey!=null?key.FSecretKey.Length:0);
}
}
}finally{
SBUtils.__Global.ReleaseArray(ref buffer);
}
return result;
}
/// <summary>
/// Unlike Equals, this compares only the public parts, so a public-only key matches the full key
/// pair it came from.
/// </summary>
public override bool Matches(SBCryptoProv.TElCustomCryptoKey source,SBCryptoProv.TElCPParameters parameters=null){
byte[]buffer=null;
bool result=false;
try{
TElBuiltInEdDSACryptoKey key=this;
if(key.Algorithm==source.Algorithm){
buffer=source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY,null);
result=(key.FPublicKey!=null?key.FPublicKey.Length:0)==(buffer!=null?buffer.Length:0)&&SBBufferUtils.__Global.CompareMem(key.FPublicKey,0,buffer,0,key.FPublicKey!=null?key.FPublicKey.Length:0);
}
}finally{
// The buffer fetched from the source is released even if GetKeyProp throws.
SBUtils.__Global.ReleaseArray(ref buffer);
}
return result;
}
public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()=>TElBuiltInEdDSACryptoKey.EdDSAKeyMetaClass.Instance;
/// <summary>
/// Returning false here means platform key generation is never reported as supported, which shapes
/// the useExternal choice in Generate.
/// </summary>
private bool PlatformKeyGenerationSupported()=>false;
private void ExternalGenerate(int bits,ref byte[]publicKey,ref byte[]secretKey)=>throw new SBBaseClasses.ESecureBlackboxError(88068,"Method not implemented for the active platform: TElBuiltInEdDSACryptoKey.ExternalGenerate()");
public sealed class EdDSAKeyMetaClass:SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass{
internal static readonly TElBuiltInEdDSACryptoKey.EdDSAKeyMetaClass Instance=new TElBuiltInEdDSACryptoKey.EdDSAKeyMetaClass();
public EdDSAKeyMetaClass(){
}
public override System.Type get_ActualType()=>typeof(TElBuiltInEdDSACryptoKey);
public override object @new(SBCryptoProv.TElCustomCryptoProvider provider)=>new TElBuiltInEdDSACryptoKey(provider);
}
}
}
