/*
 * Routes hashing, HMAC, AES-CMAC, RSA, DSA, elliptic-curve, ML-DSA, ML-KEM, symmetric-cipher, XTS,
 * UMAC, BLAKE2, key-derivation and random-number requests to one of several backend engines. The
 * backend is chosen from the global mode flags in ByteConstants (FIPS, platform or managed) and,
 * when no mode is set, from what the platform reports it supports. Each instance holds one engine
 * in _engine and a numeric id in _algorithmId. A Start, Import, Create or Init method sets the
 * engine, and every one except InitXts also sets the id; the later Append, Finish, Sign, Verify,
 * Encrypt or Decrypt calls cast _engine to the interface their family needs, so they must follow a
 * matching setup call on the same instance. Static helpers map names to ids, sizes and valid key
 * lengths, and apply mode-specific policy checks that throw CryptographicException before any
 * engine is built.
 */
using System;
using System.Text;

namespace CertificateTools {
/// <summary>
/// Each instance is bound to one algorithm family at a time; calling a member of another family
/// fails in the accessor casts below with InvalidCastException.
/// </summary>
internal class CryptoFacade {
#pragma warning disable 169
#pragma warning disable 414
/// <summary>
/// All ids share one integer space, and several names alias the same value (HashNone, HmacNone and
/// CipherZero are all 0; Salsa20CipherId and Salsa20Id are both 14). Range checks elsewhere rely on
/// this numbering: 15 and 16 are the authenticated ciphers, 23 to 46 the plain hashes, and 47 to 54
/// plus 60 the keyed digests.
/// </summary>
public const int HashNone = 0;
public const int HmacNone = 0;
/// <summary>
/// GetSymmetricId and both key-size tables use HashKindOne through HashKindNine as symmetric cipher
/// ids, so these values appear in _algorithmId after CreateSymmetricAlgorithm.
/// </summary>
public const int HashKindOne = 1;
public const int HashKindTwo = 2;
public const int HashKindThree = 3;
public const int HashKindFour = 4;
public const int HashKindFive = 5;
public const int HashKindSix = 6;
public const int HashKindSeven = 7;
public const int HashKindEight = 8;
public const int HashKindNine = 9;
public const int XteaId = 10;
public const int XxteaId = 11;
public const int RijndaelId = 12;
public const int ChaCha20Id = 13;
public const int Salsa20CipherId = 14;
public const int Salsa20Id = 14;
public const int AesGcmCipherId = 15;
public const int AesGcmId = 15;
public const int ChaCha20Poly1305Id = 16;
public const int ChaCha20Poly1305CipherId = 16;
/// <summary>
/// Public-key states, stored by the RSA, DSA and EdDSA import and handle methods and read by
/// ResetEngine to pick the reset call.
/// </summary>
public const int RsaState = 17;
public const int DsaState = 18;
public const int EdDsaState = 22;
public const int Sha1Id = 23;
public const int Sha1HashId = 23;
public const int Md5Id = 24;
public const int Sha256Id = 25;
public const int Sha224Id = 26;
public const int Sha512Id = 27;
public const int Sha512_224Id = 28;
public const int Sha512_256Id = 29;
public const int Sha384Id = 30;
public const int Ripemd160Id = 31;
public const int Md4Id = 32;
public const int Md2Id = 33;
public const int Md5Sha1Id = 34;
public const int Sha3_224Id = 35;
public const int Sha3_256Id = 36;
public const int Sha3_384Id = 37;
public const int Sha3_512Id = 38;
public const int Shake128Id = 39;
public const int Shake256Id = 40;
public const int Keccak224Id = 41;
public const int Keccak256Id = 42;
public const int Keccak384Id = 43;
public const int Keccak512Id = 44;
/// <summary>
/// Blake2bId and Blake2sId are the top of the plain hash range, so StartBlake2 leaves the instance
/// with an id that ResetEngine treats as a hash.
/// </summary>
public const int Blake2bId = 45;
public const int Blake2sHashId = 46;
public const int Blake2sId = 46;
public const int HmacSha1Id = 47;
public const int HmacSha1HashId = 47;
public const int HmacMd5Id = 48;
public const int HmacSha256Id = 49;
public const int HmacSha224Id = 50;
public const int HmacSha512Id = 51;
public const int HmacSha384Id = 52;
public const int HmacRipemd160Id = 53;
public const int HmacBlake2sId = 54;
public const int HmacBlake2sHashId = 54;
public const int UmacId = 55;
/// <summary>
/// Set only by SeedRandomSource; no branch of ResetEngine matches it.
/// </summary>
public const int RandomId = 56;
/// <summary>
/// Sits apart from the HMAC block but is grouped with it in ResetEngine and shares the keyed-digest
/// engine interface.
/// </summary>
public const int AesCmacId = 60;
/// <summary>
/// Sentinel for an unused instance and for unknown names; the size lookups also return it for
/// unknown ids.
/// </summary>
public const int NoneState = -1;
public const int CipherZero = 0;
public const int CipherOne = 1;
public const string RngName = "rng";
public const string HashDrbgName = "hash_drbg";
/// <summary>
/// Current algorithm or state id, -1 until a setup method runs. IsEmpty, IsAuthenticatedMode,
/// ResetEngine, the output-size getters and SetSymmetricIvWithMode read it.
/// </summary>
private int _algorithmId;
/// <summary>
/// Backend object whose concrete type depends on both the family and the mode flags at setup time.
/// The accessors below cast it without any check.
/// </summary>
private object _engine;
/// <summary>
/// Each accessor is a plain cast. A wrong family gives InvalidCastException, and a null engine
/// passes through the cast and fails on the first member call.
/// </summary>
private IBlockBuffer HashEngine() {return (IBlockBuffer)_engine;}
private IMessageDigest DigestEngine() {return (IMessageDigest)_engine;}
private IRsaProvider RsaEngine() {return (IRsaProvider)_engine;}
private IDsaSigner DsaEngine() {return (IDsaSigner)_engine;}
private ICryptoProvider KeyEngine() {return (ICryptoProvider)_engine;}
private ISymmetricCipher CipherEngine() {return (ISymmetricCipher)_engine;}
private UmacAuthenticator UmacEngine() {return (UmacAuthenticator)_engine;}
private Blake2Hasher Blake2Engine() {return (Blake2Hasher)_engine;}
private CryptoRandom RandomEngine() {return (CryptoRandom)_engine;}
/// <summary>
/// Starts empty. IsEmpty stays true until a setup method assigns both fields.
/// </summary>
public CryptoFacade() {
_algorithmId = -1;
_engine = null;
}
public bool IsEmpty() {
// Both tests are needed: setup methods assign _algorithmId before building the engine, and some
// can throw in between (StartHashWithFlags in platform mode with an unsupported name), leaving a
// fresh instance with an id but a null engine.
return _algorithmId == NoneState || _engine == null;
}
public bool IsAuthenticatedMode() {
// Ids 15 and 16 are AesGcmCipherId and ChaCha20Poly1305Id. Any other id, including -1 and the hash
// ids, gives false.
if (_algorithmId >= 15 && _algorithmId <= 16) {
return true;
}
return false;
}
public int GetCurrentState() {
return _algorithmId;
}
/// <summary>
/// Dispatches on _algorithmId to the engine's own reset call, so it must follow a setup method.
/// Symmetric, UMAC, random and unset states match no branch and do nothing.
/// </summary>
public void ResetEngine() {
// A CryptographicException from any reset is swallowed, so callers such as HashBytes carry on with
// whatever state the engine was left in.
try {
if (_algorithmId == RsaState) {
RsaEngine().GenerateKeyPair();
}
 else if (_algorithmId == DsaState) {
DsaEngine().Clear();
}
 else if (_algorithmId == EdDsaState) {
KeyEngine().ResetState();
}
 else if (_algorithmId >= 23 && _algorithmId <= 46) {
HashEngine().Reset();
}
 else if ((_algorithmId >= 47 && _algorithmId <= 54) || _algorithmId == AesCmacId) {
DigestEngine().CompleteDigest();
}
}
catch (System.Security.Cryptography.CryptographicException) {
}
}
public static bool IsFipsMode() {
return ByteConstants.FipsMode;
}
/// <summary>
/// ImplementationMode 1 means platform mode and 2 means managed mode. Any other value falls through
/// to the automatic selection branches in the Start and Create methods.
/// </summary>
public static bool IsPlatformMode() {
return ByteConstants.ImplementationMode == 1;
}
public static bool IsManagedMode() {
return ByteConstants.ImplementationMode == 2;
}
/// <summary>
/// Calls the static CryptoRandom.ResetShared. The CryptoRandom that SeedRandomSource creates is a
/// separate object held in _engine.
/// </summary>
public static void ResetRandomSource() {
CryptoRandom.ResetShared();
}
/// <summary>
/// One-shot form. It makes a fresh instance, appends the whole array as final input and reads the
/// digest. Any exception, validation failures included, is rethrown wrapped in NativeException.
/// </summary>
public static byte[] ComputeHash(string algorithm, byte[] data) {
CryptoFacade facade = new CryptoFacade();
try {
facade.StartHash(algorithm);
facade.AppendHashData(data, true);
return facade.FinishHash();
}
catch (System.Exception ex) {
throw new NativeException(ex);
}
}
/// <summary>
/// Reads the result through IBlockBuffer.ReadBlock, so the instance must be in a hash state.
/// </summary>
public byte[] FinishHash() {
return HashEngine().ReadBlock();
}
public void StartHash(string algorithm) {
StartHashWithMode(algorithm, false);
}
/// <summary>
/// managedOnly rules out the platform backend. With platform mode on, that combination always
/// throws.
/// </summary>
public void StartHashWithMode(string algorithm, bool managedOnly) {
StartHashWithFlags(algorithm, managedOnly, false);
}
/// <summary>
/// The name is lowercased with the invariant culture and validated first, and that step also
/// applies the FIPS allow-list. Only then is it stored as _algorithmId, so a rejected name leaves
/// the previous id in place.
/// </summary>
public void StartHashWithFlags(string algorithm, bool managedOnly, bool useCng) {
string name = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
ValidateHashName(name);
_algorithmId = GetHashId(name);
// Backend order: FIPS mode always uses CngHash; otherwise useCng on Windows uses CngHash; platform
// mode requires platform support and no managedOnly; managed mode uses HashFunction; with no mode
// set, PlatformHash is used when it is supported and not excluded, and HashFunction otherwise.
// Example: no mode flags, managedOnly false, platform supports sha256, giving PlatformHash.
if (CryptoFacade.IsFipsMode()) {
_engine = new CngHash();
}
 else if (ByteConstants.IsWindows() && useCng) {
_engine = new CngHash();
}
 else if (CryptoFacade.IsPlatformMode()) {
if (!CryptoFacade.IsAlgorithmPlatformSupported(name) || managedOnly) {
throw new System.Security.Cryptography.CryptographicException("Could not create hash algorithm: \"" + algorithm + "\" is not supported in platform implementations.");
}
_engine = new PlatformHash();
}
 else if (CryptoFacade.IsManagedMode()) {
_engine = new HashFunction();
}
 else if (CryptoFacade.IsAlgorithmPlatformSupported(name) && !managedOnly) {
_engine = new PlatformHash();
}
 else {
_engine = new HashFunction();
}
// Every branch ends here, so each backend receives the same normalized lowercase name through
// WriteText after construction.
HashEngine().WriteText(name);
}
/// <summary>
/// Reuses the current hash state. ResetEngine clears earlier input, then the whole array is
/// appended as final input. Because ResetEngine swallows CryptographicException, a failed reset is
/// not reported here.
/// </summary>
public byte[] HashBytes(byte[] data) {
ResetEngine();
AppendHashData(data, true);
return FinishHash();
}
public void AppendHashData(byte[] data, bool final) {
// Covers the whole array. A null array throws NullReferenceException when data.Length is read.
AppendHashRange(data, 0, data.Length, final);
}
public void AppendHashRange(byte[] data, int offset, int count, bool final) {
// ComputeHash passes final as true with its single chunk. A caller streaming in several chunks
// uses the same call for each one.
HashEngine().WriteBlock(data, offset, count, final);
}
public int GetHashOutputSize() {
// Size in bytes from the static table for the stored id. It is -1 when the instance is unset or
// holds a non-hash id such as an HMAC id.
return GetHashOutputSizeById(_algorithmId);
}
public CryptoFacade CloneHash() {
// Builds a second instance with the same id and whatever the engine's Clone returns. The object
// initializer sets the private fields directly, which C# allows inside the same class.
return new CryptoFacade(){_algorithmId = _algorithmId, _engine = HashEngine().Clone()};
}
/// <summary>
/// Two checks run. The name must map to a known hash id, and in FIPS mode only SHA-1, SHA-256,
/// SHA-384 and SHA-512 pass. Example: md5 maps to 24 and under FIPS fails the second check.
/// </summary>
private void ValidateHashName(string algorithm) {
int id = GetHashId(algorithm);
if (id == NoneState) {
throw new System.Security.Cryptography.CryptographicException("Could not create hash algorithm: \"" + algorithm + "\" not supported.");
}
if (CryptoFacade.IsFipsMode() && id != Sha1Id && id != Sha256Id && id != Sha384Id && id != Sha512Id) {
throw new System.Security.Cryptography.CryptographicException("Hash algorithm \"" + algorithm + "\" is not supported in FIPS compliance mode.");
}
}
public static int GetHashOutputSizeByName(string algorithm) {
// Unknown names give -1: GetHashId returns NoneState and the switch finds no case.
return GetHashOutputSizeById(GetHashId(algorithm));
}
/// <summary>
/// Digest length in bytes per hash id. The SHAKE ids have fixed lengths of 32 and 64 here.
/// Md5Sha1Id gives 36, the 16 MD5 bytes plus the 20 SHA-1 bytes.
/// </summary>
public static int GetHashOutputSizeById(int id) {
switch (id) {
case Sha1Id: 
{
return 20;
}

case Md5Id: 
{
return 16;
}

case Sha256Id: 
{
return 32;
}

case Sha224Id: 
{
return 28;
}

case Sha512Id: 
{
return 64;
}

case Sha512_224Id: 
{
return 28;
}

case Sha384Id: 
{
return 48;
}

case Ripemd160Id: 
{
return 20;
}

case Sha3_224Id: 
{
return 28;
}

case Sha3_256Id: 
{
return 32;
}

case Sha3_384Id: 
{
return 48;
}

case Sha3_512Id: 
{
return 64;
}

case Sha512_256Id: 
{
return 32;
}

case Keccak224Id: 
{
return 28;
}

case Keccak256Id: 
{
return 32;
}

case Keccak384Id: 
{
return 48;
}

case Keccak512Id: 
{
return 64;
}

case Shake128Id: 
{
return 32;
}

case Shake256Id: 
{
return 64;
}

case Md4Id: 
{
return 16;
}

case Md2Id: 
{
return 16;
}

case Md5Sha1Id: 
{
return 36;
}

case Blake2bId: 
{
return 64;
}

case Blake2sId: 
{
return 32;
}

}
// Reached for any id not listed, including the HMAC ids, AesCmacId and -1.
return NoneState;
}
/// <summary>
/// Runs only with neither mode flag set. FIPS or platform mode throws NativeException directly, not
/// CryptographicException, before KmacHelper is called.
/// </summary>
public static byte[] ComputeKmac(byte[] key, byte[] data, int outputLength, byte[] customization) {
if (CryptoFacade.IsFipsMode()) {
throw new NativeException("KMAC is not supported in FIPS compliant mode.");
}
if (CryptoFacade.IsPlatformMode()) {
throw new NativeException("KMAC is not supported in the platform implementation.");
}
return KmacHelper.ComputeKmac(key, data, outputLength, customization);
}
/// <summary>
/// One-shot HMAC with the same shape as ComputeHash. Every exception, including the name checks in
/// StartHmac, comes out as NativeException.
/// </summary>
public static byte[] ComputeHmac(string algorithm, byte[] key, byte[] data) {
CryptoFacade facade = new CryptoFacade();
try {
facade.StartHmac(algorithm, key);
facade.AppendHmacData(data, true);
return facade.FinishHmac();
}
catch (System.Exception ex) {
throw new NativeException(ex);
}
}
public byte[] FinishHmac() {
// Reads the tag through IMessageDigest.GetDigest, so StartHmac must have run on this instance.
return DigestEngine().GetDigest();
}
/// <summary>
/// Mirrors StartHashWithFlags without the useCng and managedOnly options. In platform mode the
/// engine is assigned before the support check, so when that check throws the instance already
/// holds the new id and a PlatformHmac.
/// </summary>
public void StartHmac(string algorithm, byte[] key) {
string name = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
ValidateHmacName(name);
_algorithmId = GetHmacId(name);
if (CryptoFacade.IsFipsMode()) {
_engine = new CngHmac();
}
 else if (CryptoFacade.IsPlatformMode()) {
_engine = new PlatformHmac();
if (!CryptoFacade.IsAlgorithmPlatformSupported(name)) {
throw new System.Security.Cryptography.CryptographicException("Could not create HMAC algorithm: \"" + algorithm + "\" is not supported in platform implementations.");
}
}
 else if (CryptoFacade.IsManagedMode()) {
_engine = new HmacFunction();
}
 else if (CryptoFacade.IsAlgorithmPlatformSupported(name)) {
_engine = new PlatformHmac();
}
 else {
_engine = new HmacFunction();
}
// The key is passed together with the caller's original algorithm string, not the lowercased name.
DigestEngine().Update(algorithm, key);
}
public void AppendHmacData(byte[] data, bool final) {
AppendHmacRange(data, 0, data.Length, final);
}
public void AppendHmacRange(byte[] data, int offset, int count, bool final) {
// Streaming form shared in shape with AppendCmacRange. Both go through IMessageDigest.UpdateRange.
DigestEngine().UpdateRange(data, offset, count, final);
}
public int GetHmacOutputSize() {
// Returns -1 when the stored id is not an HMAC id, for example after StartCmac.
return GetHmacOutputSizeById(_algorithmId);
}
/// <summary>
/// The FIPS allow-list is HMAC-SHA1, HMAC-SHA256, HMAC-SHA384 and HMAC-SHA512. An unknown name and
/// a name outside the FIPS allow-list produce the same message.
/// </summary>
private void ValidateHmacName(string algorithm) {
int id = GetHmacId(algorithm);
if (id == NoneState) {
throw new System.Security.Cryptography.CryptographicException("Could not create keyed hash algorithm: \"" + algorithm + "\" not supported.");
}
if (CryptoFacade.IsFipsMode() && id != HmacSha1Id && id != HmacSha256Id && id != HmacSha384Id && id != HmacSha512Id) {
throw new System.Security.Cryptography.CryptographicException("Could not create keyed hash algorithm: \"" + algorithm + "\" not supported.");
}
}
public static int GetHmacOutputSizeByName(string algorithm) {
return GetHmacOutputSizeById(GetHmacId(algorithm));
}
/// <summary>
/// Tag length in bytes equals the underlying hash's digest length. Example: HmacSha384Id (52) gives
/// 48.
/// </summary>
public static int GetHmacOutputSizeById(int id) {
switch (id) {
case HmacSha1Id: 
{
return 20;
}

case HmacMd5Id: 
{
return 16;
}

case HmacSha256Id: 
{
return 32;
}

case HmacSha224Id: 
{
return 28;
}

case HmacSha384Id: 
{
return 48;
}

case HmacSha512Id: 
{
return 64;
}

case HmacRipemd160Id: 
{
return 20;
}

case HmacBlake2sId: 
{
return 32;
}

}
return NoneState;
}
/// <summary>
/// Fixes the id to AesCmacId. FIPS and platform mode use PlatformCmac, managed mode uses AesCmac,
/// and otherwise the choice depends on platform support. The literal AESCMAC is the exact,
/// case-sensitive key that IsAlgorithmPlatformSupported recognises after its hash and HMAC lookups
/// miss.
/// </summary>
public void StartCmac(byte[] key) {
_algorithmId = AesCmacId;
if (CryptoFacade.IsFipsMode()) {
_engine = new PlatformCmac();
}
 else if (CryptoFacade.IsPlatformMode()) {
_engine = new PlatformCmac();
// As in StartHmac, the engine is already replaced when this check throws.
if (!CryptoFacade.IsAlgorithmPlatformSupported("AESCMAC")) {
throw new System.Security.Cryptography.CryptographicException("Could not create CMAC algorithm: AES CMAC is not supported in platform implementations.");
}
}
 else if (CryptoFacade.IsManagedMode()) {
_engine = new AesCmac();
}
 else if (CryptoFacade.IsAlgorithmPlatformSupported("AESCMAC")) {
_engine = new PlatformCmac();
}
 else {
_engine = new AesCmac();
}
DigestEngine().Update("AESCMAC", key);
}
public void AppendCmacRange(byte[] data, int offset, int count, bool final) {
DigestEngine().UpdateRange(data, offset, count, final);
}
public byte[] FinishCmac() {
return DigestEngine().GetDigest();
}
public int GetCmacOutputSize() {
// Always 16 bytes, the AES block size, whatever the key length.
return 16;
}
public void CreateRsaFromHandle(IntPtr handle) {
CreateRsaFromHandleWithName(handle, "");
}
/// <summary>
/// Always uses CngRsaAlgorithm, whatever the mode flags; the handle and name go straight to
/// AttachHandle.
/// </summary>
public void CreateRsaFromHandleWithName(IntPtr handle, string name) {
_engine = new CngRsaAlgorithm();
_algorithmId = RsaState;
((CngRsaAlgorithm)_engine).AttachHandle(handle, name);
}
/// <summary>
/// In FIPS or platform mode, a Windows key that has P and Q but lacks any of DP, DQ or InverseQ
/// goes to CngRsaAlgorithm, and every other key goes to PlatformRsa. With neither mode set,
/// ManagedRsa is used. Example: a public-only key (P null) in platform mode on Windows gets
/// PlatformRsa.
/// </summary>
public void ImportRsaParameters(System.Security.Cryptography.RSAParameters parameters) {
_algorithmId = RsaState;
if (CryptoFacade.IsFipsMode() || CryptoFacade.IsPlatformMode()) {
if (ByteConstants.IsWindows() && parameters.P != null && parameters.Q != null && (parameters.DP == null || parameters.DQ == null || parameters.InverseQ == null)) {
_engine = new CngRsaAlgorithm();
}
 else {
_engine = new PlatformRsa();
}
}
 else {
_engine = new ManagedRsa();
}
RsaEngine().ImportParameters(parameters);
}
public byte[] EncryptRsa(byte[] data) {
// PKCS #1 v1.5 path: OAEP off and no label or hash names.
return EncryptRsaOaep(data, false, null, null, null);
}
/// <summary>
/// Policy checks run only in FIPS mode. With OAEP, both hash names must pass ValidateRsaHashName,
/// and anything other than SHA1/SHA1 with an empty label needs the CNG engine through EnsureCngRsa.
/// Without OAEP, PKCS #1 v1.5 needs Pkcs1AllowedInFips. In FIPS mode with OAEP the label must be
/// non-null because its Length is read, and the hash names must be non-null whenever the label is
/// empty.
/// </summary>
public byte[] EncryptRsaOaep(byte[] data, bool useOaep, byte[] label, string hashName, string mgfHashName) {
if (CryptoFacade.IsFipsMode()) {
if (useOaep) {
ValidateRsaHashName(hashName);
ValidateRsaHashName(mgfHashName);
// EnsureCngRsa is reached only when the left side of && is true, so the engine is switched to CNG
// only when plain SHA-1 OAEP with an empty label would not do. Off Windows it returns false and
// the label or hash message is thrown.
if ((label.Length != 0 || !hashName.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("SHA1") || !mgfHashName.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("SHA1")) && !EnsureCngRsa()) {
if (label.Length != 0) {
throw new System.Security.Cryptography.CryptographicException("RSA error: Could not encrypt with RSA: OAEP parameters are not supported in .NET FIPS mode.");
}
 else {
throw new System.Security.Cryptography.CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
}
}
}
 else if (!CryptoFacade.IsPkcs1Allowed()) {
throw new System.Security.Cryptography.CryptographicException("RSA error: Could not encrypt with RSA: PKCS #1 v1.5 padding scheme is disallowed in FIPS compliance mode.");
}
}
return RsaEngine().Encrypt(data, useOaep, label, hashName, mgfHashName);
}
public byte[] DecryptRsa(byte[] data) {
return DecryptRsaOaep(data, false, null, null, null);
}
/// <summary>
/// Same FIPS OAEP checks as encryption, with no PKCS #1 v1.5 gate. In FIPS mode the ciphertext is
/// then brought to the modulus byte length.
/// </summary>
public byte[] DecryptRsaOaep(byte[] data, bool useOaep, byte[] label, string hashName, string mgfHashName) {
if (CryptoFacade.IsFipsMode()) {
if (useOaep) {
ValidateRsaHashName(hashName);
ValidateRsaHashName(mgfHashName);
if ((label.Length != 0 || !hashName.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("SHA1") || !mgfHashName.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("SHA1")) && !EnsureCngRsa()) {
if (label.Length != 0) {
throw new System.Security.Cryptography.CryptographicException("RSA error: Could not encrypt with RSA: OAEP parameters are not supported in .NET FIPS mode.");
}
 else {
throw new System.Security.Cryptography.CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
}
}
}
if (data.Length != GetRsaKeySize() / 8) {
// Example: a 2048-bit key gives 256 bytes. A 255-byte ciphertext gets one leading zero byte, and a
// 257-byte one loses its first byte.
data = PadOrTrimBytes(GetRsaKeySize() / 8, data);
}
}
return RsaEngine().Decrypt(data, useOaep, label, hashName, mgfHashName);
}
/// <summary>
/// Raw m^e mod n with BigIntValue and no padding. It is available only with neither mode flag set,
/// and it throws when the stored key has no Modulus or Exponent.
/// </summary>
public byte[] RsaEncryptPrimitive(byte[] data) {
if (CryptoFacade.IsFipsMode()) {
throw new System.Security.Cryptography.CryptographicException("RSA Primitive Encrypt is not supported in FIPS mode");
}
if (CryptoFacade.IsPlatformMode()) {
throw new System.Security.Cryptography.CryptographicException("RSA Primitive Encrypt is not supported in the platform implementation");
}
if (RsaEngine().GetParameters().Modulus == null || RsaEngine().GetParameters().Exponent == null) {
throw new System.Security.Cryptography.CryptographicException("RSA parameters not set (public key data missing).");
}
BigIntValue modulus = new BigIntValue(1, RsaEngine().GetParameters().Modulus);
BigIntValue exponent = new BigIntValue(1, RsaEngine().GetParameters().Exponent);
BigIntValue message = new BigIntValue(1, data);
return message.ModPow(exponent, modulus).ToByteArray();
}
/// <summary>
/// Accepts a key that has either D and Modulus or P, Q and InverseQ. With all five CRT values it
/// uses the CRT path, otherwise plain m^d mod n. A key with P, Q and InverseQ but without DP, DQ
/// and D passes the first check and then throws in the final branch.
/// </summary>
public byte[] RsaDecryptPrimitive(byte[] data) {
if (CryptoFacade.IsFipsMode()) {
throw new System.Security.Cryptography.CryptographicException("RSA Primitive Decrypt is not supported in FIPS mode");
}
if (CryptoFacade.IsPlatformMode()) {
throw new System.Security.Cryptography.CryptographicException("RSA Primitive Decrypt is not supported in the platform implementation");
}
if (RsaEngine().GetParameters().D == null || RsaEngine().GetParameters().Modulus == null) {
if (RsaEngine().GetParameters().P == null || RsaEngine().GetParameters().Q == null || RsaEngine().GetParameters().InverseQ == null) {
throw new System.Security.Cryptography.CryptographicException("RSA parameters not set (private key data missing).");
}
}
BigIntValue message = new BigIntValue(1, data);
if (RsaEngine().GetParameters().DP != null && RsaEngine().GetParameters().DQ != null && RsaEngine().GetParameters().P != null && RsaEngine().GetParameters().Q != null && RsaEngine().GetParameters().InverseQ != null) {
BigIntValue dp = new BigIntValue(1, RsaEngine().GetParameters().DP);
BigIntValue dq = new BigIntValue(1, RsaEngine().GetParameters().DQ);
BigIntValue p = new BigIntValue(1, RsaEngine().GetParameters().P);
BigIntValue q = new BigIntValue(1, RsaEngine().GetParameters().Q);
BigIntValue inverseQ = new BigIntValue(1, RsaEngine().GetParameters().InverseQ);
// CRT steps: m1 = c^dP mod p, m2 = c^dQ mod q, h = (m1 - m2)·qInv mod p, result m2 + q·h. Example:
// p=5, q=3, d=3, dP=3, dQ=1, qInv=2, c=7 gives m1=3, m2=1, h=4, result 13, matching 7^3 mod 15.
BigIntValue m1 = message.ModPow(dp, p);
BigIntValue m2 = message.ModPow(dq, q);
BigIntValue h = m1.Subtract(m2).Multiply(inverseQ).Mod(p);
BigIntValue qh = q.Multiply(h);
return m2.Add(qh).ToByteArray();
}
 else if (RsaEngine().GetParameters().D != null && RsaEngine().GetParameters().Modulus != null) {
// Fallback without CRT values: one exponentiation with the full private exponent over the modulus.
BigIntValue d = new BigIntValue(1, RsaEngine().GetParameters().D);
BigIntValue modulus = new BigIntValue(1, RsaEngine().GetParameters().Modulus);
return message.ModPow(d, modulus).ToByteArray();
}
else {
throw new System.Security.Cryptography.CryptographicException("RSA parameters not set (private key data missing).");
}
}
public byte[] SignRsa(byte[] hash, string hashName) {
// PKCS #1 v1.5 with DigestInfo wrapping. The MGF hash is set to hashName and the salt length to
// NoneState (-1).
return SignRsaPkcs(hash, hashName, false, hashName, NoneState);
}
public byte[] SignRsaPkcs(byte[] hash, string hashName, bool usePss, string mgfHashName, int saltLength) {
return SignRsaCore(hash, hashName, usePss, mgfHashName, saltLength, true);
}
/// <summary>
/// FIPS path: the modulus must be at least 2048 bits, SHA-1 needs Sha1SigningAllowedInFips, and the
/// hash name must pass the allow-list. Anything other than wrapped SHA-1 PKCS #1 v1.5 needs the CNG
/// engine. Outside FIPS mode the arguments go to the engine unchecked.
/// </summary>
public byte[] SignRsaCore(byte[] hash, string hashName, bool usePss, string mgfHashName, int saltLength, bool wrapDigestInfo) {
if (CryptoFacade.IsFipsMode()) {
if (GetRsaKeySize() < 2048) {
throw new System.Security.Cryptography.CryptographicException("RSA error: Could not generate signature: FIPS mode requires that the RSA modulus size for signature generation must be 2048 bits or more, but the size is only " + GetRsaKeySize().ToString() + " bits.");
}
if (!CryptoFacade.IsSha1SignatureAllowed() && hashName.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("SHA1")) {
throw new System.Security.Cryptography.CryptographicException("RSA error: Could not generate signature: SHA1 is disallowed in digital signature generation in FIPS compliant mode.");
}
ValidateRsaHashName(hashName);
// PSS, unwrapped digests and non-SHA-1 hashes all need CNG. The message thrown when CNG cannot be
// used names the first of those conditions that applies.
if (usePss || !wrapDigestInfo || !hashName.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("SHA1")) {
if (!EnsureCngRsa()) {
if (usePss) {
throw new System.Security.Cryptography.CryptographicException("RSA error: RSA PSS is not supported in FIPS mode.");
}
else if (!wrapDigestInfo) {
throw new System.Security.Cryptography.CryptographicException("RSA error: FIPS crypto implementation requires wrapping DigestInfo.");
}
else {
throw new System.Security.Cryptography.CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
}
}
}
}
return RsaEngine().Sign(hash, hashName, usePss, mgfHashName, saltLength, wrapDigestInfo);
}
public bool VerifyRsa(byte[] signature, byte[] hash, string hashName) {
// Mirrors SignRsa: PKCS #1 v1.5, MGF hash equal to hashName, salt length -1, DigestInfo checked.
return VerifyRsaCore(signature, hash, hashName, false, hashName, NoneState, true);
}
/// <summary>
/// Verification has no key-size or SHA-1 limit in FIPS mode, but it has the same CNG requirement as
/// signing. The signature is then brought to modulus length as ciphertext is in DecryptRsaOaep.
/// </summary>
public bool VerifyRsaCore(byte[] signature, byte[] hash, string hashName, bool usePss, string mgfHashName, int saltLength, bool checkDigestInfo) {
if (CryptoFacade.IsFipsMode()) {
ValidateRsaHashName(hashName);
if (usePss || !checkDigestInfo || !hashName.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("SHA1")) {
if (!EnsureCngRsa()) {
if (usePss) {
throw new System.Security.Cryptography.CryptographicException("RSA error: RSA PSS is not supported in FIPS mode.");
}
else if (!checkDigestInfo) {
throw new System.Security.Cryptography.CryptographicException("RSA error: FIPS crypto implementation requires checking DigestInfo.");
}
else {
throw new System.Security.Cryptography.CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
}
}
}
if (signature.Length != GetRsaKeySize() / 8) {
signature = PadOrTrimBytes(GetRsaKeySize() / 8, signature);
}
}
return RsaEngine().VerifySignature(signature, hash, hashName, usePss, mgfHashName, saltLength, checkDigestInfo);
}
/// <summary>
/// Skips leading zero bytes of the modulus, then rounds the remaining byte count up to a multiple
/// of 8 bytes and converts to bits. Example: 257 bytes with one leading zero leaves 256, giving
/// 2048 bits; 129 bytes with no zero gives (129+7)/8*8 = 136 bytes, 1088 bits. An all-zero modulus
/// keeps its full length, and a null Modulus throws.
/// </summary>
public static int GetRsaKeySizeFromParameters(System.Security.Cryptography.RSAParameters parameters) {
int length = parameters.Modulus.Length;
for (int i = 0; i < length; i++) {
if (parameters.Modulus[i] != 0) {
length -= i;
break;
}
}
return (length + 7) / 8 * 8 * 8;
}
public int GetRsaKeySize() {
return CryptoFacade.GetRsaKeySizeFromParameters(RsaEngine().GetParameters());
}
/// <summary>
/// Returns true at once for a CNG engine. On Windows it copies the current parameters into a new
/// CngRsaAlgorithm and replaces _engine, so every later call on this instance also uses CNG.
/// Elsewhere it returns false and leaves the engine unchanged.
/// </summary>
private bool EnsureCngRsa() {
if (_engine is CngRsaAlgorithm) {
return true;
}
if (ByteConstants.IsWindows()) {
CngRsaAlgorithm rsa = new CngRsaAlgorithm();
rsa.ImportParameters(RsaEngine().GetParameters());
_engine = rsa;
return true;
}
return false;
}
/// <summary>
/// The FIPS 2048-bit minimum is checked after PlatformRsa is constructed but before any parameters
/// are generated. Platform mode alone has no size floor here.
/// </summary>
public static System.Security.Cryptography.RSAParameters GenerateRsaParameters(int keySize) {
if (CryptoFacade.IsFipsMode() || CryptoFacade.IsPlatformMode()) {
PlatformRsa platformRsa = new PlatformRsa();
if (CryptoFacade.IsFipsMode() && keySize < 2048) {
throw new System.Security.Cryptography.CryptographicException("RSA error: Could not create RSA parameters: FIPS mode requires that the RSA modulus size must be 2048 bits or more, but the size is only " + keySize.ToString() + " bits.");
}
return platformRsa.GetParametersForSize(keySize);
}
ManagedRsa managedRsa = new ManagedRsa();
return managedRsa.GetParametersForSize(keySize);
}
/// <summary>
/// Null or empty names pass. Otherwise the uppercased name must be SHA1, SHA256, SHA384, SHA512 or
/// RAW, so hyphenated forms such as SHA-256 are rejected. In this class it is called only on FIPS
/// paths, which its message assumes.
/// </summary>
public static void ValidateRsaHashName(string hashName) {
if (hashName == null || hashName.Length == 0) {
return;
}
hashName = hashName.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
if (hashName.Equals("SHA1") || hashName.Equals("SHA256") || hashName.Equals("SHA384") || hashName.Equals("SHA512") || hashName.Equals("RAW")) {
return;
}
throw new System.Security.Cryptography.CryptographicException("RSA error: The hash algorithm is not supported in FIPS mode: " + hashName);
}
/// <summary>
/// FIPS or platform mode uses CngDsa, otherwise DsaSigner. The id is set first and the parameters
/// are imported last.
/// </summary>
public void ImportDsaParameters(System.Security.Cryptography.DSAParameters parameters) {
_algorithmId = DsaState;
if (CryptoFacade.IsFipsMode() || CryptoFacade.IsPlatformMode()) {
_engine = new CngDsa();
}
 else {
_engine = new DsaSigner();
}
DsaEngine().ImportParameters(parameters);
}
public byte[] SignDsa(byte[] hash, string hashName) {
return SignDsaCore(hash, hashName, 0);
}
/// <summary>
/// format is passed to the engine unchanged, and SignDsa uses 0. Under FIPS only 2048- and 3072-bit
/// keys can sign. The SHA-1 check has no effect outside FIPS because IsSha1SignatureAllowed is then
/// true.
/// </summary>
public byte[] SignDsaCore(byte[] hash, string hashName, int format) {
if (CryptoFacade.IsFipsMode() && GetDsaKeySize() != 2048 && GetDsaKeySize() != 3072) {
throw new System.Security.Cryptography.CryptographicException("DSA error: Could not generate signature: FIPS mode requires that the DSA key size for signature generation must be 2048 or 3072 bits, but the size is " + GetDsaKeySize().ToString() + " bits.");
}
if (!CryptoFacade.IsSha1SignatureAllowed() && hashName.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("SHA1")) {
throw new System.Security.Cryptography.CryptographicException("RSA error: Could not generate signature: SHA1 is disallowed in digital signature generation in FIPS compliant mode.");
}
return DsaEngine().SignHash(hash, hashName, format);
}
public bool VerifyDsa(byte[] hash, byte[] signature, string hashName) {
// Verification under FIPS also accepts 1024-bit keys, which signing refuses.
if (CryptoFacade.IsFipsMode() && GetDsaKeySize() != 1024 && GetDsaKeySize() != 2048 && GetDsaKeySize() != 3072) {
throw new System.Security.Cryptography.CryptographicException("DSA error: Could not verify signature: FIPS mode requires that the DSA key size for signature verification must be 1024, 2048 or 3072 bits, but the size is " + GetDsaKeySize().ToString() + " bits.");
}
return DsaEngine().VerifySignature(hash, signature, hashName);
}
public int GetDsaKeySize() {
// Bit length of P plus 8, rounded down to a multiple of 64, so one leading zero byte is absorbed.
// Example: a 128-byte P gives (1024+8)/64*64 = 1024, a 129-byte P gives 1040/64*64 = 1024, and a
// 256-byte P gives 2048.
return (DsaEngine().ExportParameters().P.Length * 8 + 8) / 64 * 64;
}
public System.Security.Cryptography.DSAParameters ExportDsaParameters() {
return DsaEngine().ExportParameters();
}
/// <summary>
/// FIPS or platform mode generates through CngDsa, otherwise DsaSigner. There is no size check
/// here.
/// </summary>
public static System.Security.Cryptography.DSAParameters GenerateDsaParameters(int keySize) {
if (CryptoFacade.IsFipsMode() || CryptoFacade.IsPlatformMode()) {
CngDsa cngDsa = new CngDsa();
return cngDsa.GenerateParameters(keySize);
}
DsaSigner signer = new DsaSigner();
return signer.GenerateParameters(keySize);
}
public void CreateEdDsaFromHandle(IntPtr handle) {
CreateEdDsaFromHandleWithName(handle, "");
}
/// <summary>
/// Always uses CngEcdsa regardless of mode; the handle and name go to AttachHandle.
/// </summary>
public void CreateEdDsaFromHandleWithName(IntPtr handle, string name) {
_engine = new CngEcdsa();
_algorithmId = EdDsaState;
((CngEcdsa)_engine).AttachHandle(handle, name);
}
/// <summary>
/// Handles every CurveParameters key. Only keys whose IsEdDsa() is true are refused, and only in
/// FIPS mode. FIPS or platform mode uses CngEcdsa, otherwise CipherAdapter.
/// </summary>
public void ImportEdDsaParameters(CurveParameters key) {
_algorithmId = EdDsaState;
if (CryptoFacade.IsFipsMode() || CryptoFacade.IsPlatformMode()) {
if (CryptoFacade.IsFipsMode() && key.IsEdDsa()) {
throw new System.Security.Cryptography.CryptographicException("EdDSA is unsupported in FIPS mode.");
}
_engine = new CngEcdsa();
}
 else {
_engine = new CipherAdapter();
}
KeyEngine().SetKey(key);
}
/// <summary>
/// Curve ids 3 and 4 are refused, the same ids GenerateEdDsaKey rejects under FIPS. Every other key
/// gets CngEcdsa whatever the mode flags.
/// </summary>
public void ImportEdDsaParametersCng(CurveParameters key) {
if (key.CurveId == 3 || key.CurveId == 4) {
throw new System.Security.Cryptography.CryptographicException("EdDSA is unsupported in CNG.");
}
_algorithmId = EdDsaState;
_engine = new CngEcdsa();
KeyEngine().SetKey(key);
}
public CurveParameters GetEdDsaParameters() {
return KeyEngine().GetKey();
}
/// <summary>
/// Writes the curve id onto the object GetKey returns and hands back its argument.
/// </summary>
public int SetEdDsaCurve(int curve) {
KeyEngine().GetKey().CurveId = curve;
return curve;
}
public byte[] SignEdDsa(byte[] data) {
return SignEdDsaWithContext(data, 0);
}
public byte[] SignEdDsaWithContext(byte[] data, int keySize) {
// The key size is set before every signature, so it does not carry over between calls. SignEdDsa
// passes 0.
KeyEngine().SetKeySize(keySize);
return KeyEngine().Sign(data);
}
public bool VerifyEdDsa(byte[] data, byte[] signature) {
return KeyEngine().VerifySignature(data, signature);
}
public byte[] SignEd25519(byte[] data) {
// Empty context, no prehash. Both the sign and verify shorthands use these defaults.
return SignEd25519Context(data, false, new byte[]{});
}
public byte[] SignEd25519Context(byte[] data, bool prehash, byte[] context) {
return KeyEngine().EncryptData(data, prehash, context);
}
public bool VerifyEd25519(byte[] data, byte[] signature) {
return VerifyEd25519Context(data, signature, false, new byte[]{});
}
public bool VerifyEd25519Context(byte[] data, byte[] signature, bool prehash, byte[] context) {
return KeyEngine().VerifyHash(data, signature, prehash, context);
}
/// <summary>
/// Builds a temporary instance holding the private key and calls WrapKey with mode 99 and three
/// empty arrays. Only CryptographicException is wrapped in NativeException here; ComputeHash wraps
/// every exception.
/// </summary>
public static byte[] DeriveEdDsaKey(CurveParameters privateKey, CurveParameters publicKey) {
try {
CryptoFacade facade = new CryptoFacade();
facade.ImportEdDsaParameters(privateKey);
return facade.SignEdDsaPrehash(publicKey, 99, new byte[]{}, new byte[]{}, new byte[]{});
}
catch (System.Security.Cryptography.CryptographicException ex) {
throw new NativeException(ex);
}
}
public byte[] SignEdDsaPrehash(CurveParameters key, int mode, byte[] first, byte[] second, byte[] third) {
return KeyEngine().WrapKey(key, mode, first, second, third);
}
public byte[] SignEdDsaHashed(CurveParameters key, string hashName, byte[] first, byte[] second, byte[] third, byte[] fourth, byte[] fifth) {
// A null or empty hash name becomes SHA256 before DeriveKey runs.
if (hashName == null || hashName.Length == 0) {
hashName = "SHA256";
}
return KeyEngine().DeriveKey(key, hashName, first, second, third, fourth, fifth);
}
/// <summary>
/// Available only with neither mode flag set and a non-EdDSA key. The private key comes from the
/// stored parameters and is combined with peerKey.
/// </summary>
public byte[][] ComputeEcdhAgreement(CurveParameters peerKey) {
if (CryptoFacade.IsFipsMode() || CryptoFacade.IsPlatformMode()) {
throw new System.Security.Cryptography.CryptographicException("ECDH error: The raw agreement is not supported in platform implementations.");
}
if (GetEdDsaParameters().IsEdDsa()) {
throw new System.Security.Cryptography.CryptographicException("ECDH error: The raw agreement is not supported for EdDSA.");
}
return EccAlgorithm.ComputeSharedPoints(GetEdDsaParameters().GetPrivateKey(), peerKey, false);
}
/// <summary>
/// FIPS or platform mode generates through CngEcdsa, and FIPS additionally refuses curves 3 and 4.
/// With neither mode set, CipherAdapter generates the key.
/// </summary>
public static CurveParameters GenerateEdDsaKey(int curve) {
if (CryptoFacade.IsFipsMode() || CryptoFacade.IsPlatformMode()) {
if (CryptoFacade.IsFipsMode()) {
if (curve == 3 || curve == 4) {
throw new System.Security.Cryptography.CryptographicException("EdDSA is unsupported in FIPS mode.");
}
}
CngEcdsa cngEcdsa = new CngEcdsa();
return cngEcdsa.GenerateKey(curve);
}
CipherAdapter adapter = new CipherAdapter();
return adapter.GenerateKey(curve);
}
public static byte[] SignMlDsa(byte[] key, byte[] message) {
// Null context and null prehash.
return SignMlDsaContext(key, message, null, null);
}
public static byte[] SignMlDsaContext(byte[] key, byte[] message, byte[] context, string prehash) {
if (CryptoFacade.IsFipsMode()) {
throw new System.Security.Cryptography.CryptographicException("MLDSA is not supported in FIPS compliant mode.");
}
if (CryptoFacade.IsPlatformMode()) {
throw new System.Security.Cryptography.CryptographicException("MLDSA is not supported in the platform implementation.");
}
return MlDsaEngine.Sign(key, message, context, prehash);
}
public static bool VerifyMlDsa(byte[] publicKey, byte[] signature, byte[] message) {
return VerifyMlDsaContext(publicKey, signature, message, null, null);
}
/// <summary>
/// Rejected in FIPS and platform mode. The engine takes message, context and prehash before the
/// signature, unlike this method's parameter order.
/// </summary>
public static bool VerifyMlDsaContext(byte[] publicKey, byte[] signature, byte[] message, byte[] context, string prehash) {
if (CryptoFacade.IsFipsMode()) {
throw new System.Security.Cryptography.CryptographicException("MLDSA is not supported in FIPS compliant mode.");
}
if (CryptoFacade.IsPlatformMode()) {
throw new System.Security.Cryptography.CryptographicException("MLDSA is not supported in the platform implementation.");
}
return MlDsaEngine.Verify(publicKey, message, context, prehash, signature);
}
public static byte[][] GenerateMlDsaKeyPair(int parameterSet) {
// Draws a fresh 32-byte seed, the only length GenerateMlDsaKeyPairFromSeed accepts.
return GenerateMlDsaKeyPairFromSeed(parameterSet, CryptoFacade.GetRandomBytes(32));
}
public static byte[][] GenerateMlDsaKeyPairFromSeed(int parameterSet, byte[] seed) {
// Parameter sets 44, 65 and 87 are accepted; any other value throws Invalid parameter set before
// the seed or mode is checked. The seed length is checked before the mode flags, so a wrong seed
// in FIPS mode reports Invalid seed.
switch (parameterSet) {
case 44: 
case 65: 
case 87: 

{
if (seed.Length != 32) {
throw new System.Security.Cryptography.CryptographicException("Invalid seed");
}
if (CryptoFacade.IsFipsMode()) {
throw new System.Security.Cryptography.CryptographicException("MLDSA is not supported in FIPS compliant mode.");
}
if (CryptoFacade.IsPlatformMode()) {
throw new System.Security.Cryptography.CryptographicException("MLDSA is not supported in the platform implementation.");
}
return MlDsaEngine.GenerateKeyPair(parameterSet, seed);
}

}
throw new System.Security.Cryptography.CryptographicException("Invalid parameter set");
}
public void CreateSymmetricAlgorithm(string algorithm, byte[] key, byte[] iv, bool encrypt, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) {
// No options: an empty options string means the defaults in every Contains check.
CreateSymmetricAlgorithmWithOptions(algorithm, key, iv, encrypt, mode, padding, "");
}
/// <summary>
/// options is a free-form string searched with Contains for AESGCMSkipVerifyAuthTag=true and
/// FeedbackSize=8, so it must be non-null. key and iv must also be non-null because their lengths
/// are read first.
/// </summary>
public void CreateSymmetricAlgorithmWithOptions(string algorithm, byte[] key, byte[] iv, bool encrypt, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, string options) {
string name = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
ValidateSymmetricAlgorithm(name, key.Length, iv.Length, mode, padding, options);
_algorithmId = GetSymmetricId(name);
// FIPS uses CipherInitializer. Platform mode refuses the skip-tag flag and unsupported
// combinations, then uses PlatformAes when it supports the mode and CngSymmetricProvider
// otherwise. Managed mode and the skip-tag flag use SymmetricCipher. With no mode set, platform
// support picks between the same two platform engines, and SymmetricCipher covers the rest.
if (CryptoFacade.IsFipsMode()) {
_engine = new CipherInitializer();
}
 else if (CryptoFacade.IsPlatformMode()) {
if (options.Contains("AESGCMSkipVerifyAuthTag=true")) {
throw new System.Security.Cryptography.CryptographicException("Cloud not skip verifying the authentication tag of AES-GCM in platform implementations.");
}
if (!CryptoFacade.IsCipherSupportedOnPlatform(name, key.Length, iv.Length, mode, padding, options)) {
throw new System.Security.Cryptography.CryptographicException("Could not create symmetric algorithm: \"" + algorithm + "\" is not supported in platform implementations.");
}
if (!PlatformAes.SupportsMode(name, mode)) {
_engine = new CngSymmetricProvider();
}
 else {
_engine = new PlatformAes();
}
}
 else if (CryptoFacade.IsManagedMode()) {
_engine = new SymmetricCipher();
}
 else if (options.Contains("AESGCMSkipVerifyAuthTag=true")) {
_engine = new SymmetricCipher();
}
 else if (CryptoFacade.IsCipherSupportedOnPlatform(name, key.Length, iv.Length, mode, padding, options)) {
if (!PlatformAes.SupportsMode(name, mode)) {
_engine = new CngSymmetricProvider();
}
 else {
_engine = new PlatformAes();
}
}
 else {
_engine = new SymmetricCipher();
}
// Every backend gets the lowercase name, key, IV, direction, mode, padding and options through
// SetCipherParams.
CipherEngine().SetCipherParams(name, key, iv, encrypt, mode, padding, options);
}
public byte[] EncryptSymmetric(byte[] data, int offset, int count, bool final) {
return CipherEngine().EncryptBlock(data, offset, count, final);
}
public byte[] DecryptSymmetric(byte[] data, int offset, int count, bool final) {
return CipherEngine().DecryptBlock(data, offset, count, final);
}
public void SetSymmetricIv(byte[] iv, int tagSize, byte[] authData) {
SetSymmetricIvWithMode(iv, tagSize, authData, false);
}
/// <summary>
/// The 12-byte IV rule applies only when the engine is CipherInitializer and the id is 15
/// (AES-GCM). The IV, tag size and associated data then go to EncryptInto.
/// </summary>
public void SetSymmetricIvWithMode(byte[] iv, int tagSize, byte[] authData, bool final) {
if (CipherEngine() is CipherInitializer && _algorithmId == 15 && iv.Length != 12) {
throw new System.Security.Cryptography.CryptographicException("Invalid IV size: Windows CNG requires that the IV size for AES-GCM must be 96 bits.");
}
CipherEngine().EncryptInto(iv, tagSize, authData, final);
}
public byte[] EncryptSymmetricBlock(byte[] data, int offset, int count, bool final) {
// Padded variants go through EncryptPadded and DecryptPadded, separate from EncryptBlock and
// DecryptBlock.
return CipherEngine().EncryptPadded(data, offset, count, final);
}
public byte[] DecryptSymmetricBlock(byte[] data, int offset, int count, bool final) {
return CipherEngine().DecryptPadded(data, offset, count, final);
}
/// <summary>
/// Does not change _algorithmId, so IsEmpty and ResetEngine still see the previous id. Windows
/// always gets CngBlockEngine, even in FIPS mode. Elsewhere FIPS mode throws and XtsTransform is
/// used.
/// </summary>
public void InitXts(byte[] key, int sectorSize) {
if (ByteConstants.IsWindows()) {
_engine = new CngBlockEngine();
((CngBlockEngine)_engine).InitializeXts(key, sectorSize);
return;
}
if (CryptoFacade.IsFipsMode()) {
throw new System.Security.Cryptography.CryptographicException("CipherMode XTS is not supported in Java FIPS compliance mode.");
}
_engine = new XtsTransform(key);
((XtsTransform)_engine).SetSectorSize(sectorSize);
}
public void EncryptXtsSector(byte[] data, long sector) {
// Dispatches on the engine's runtime type. Any engine other than the two XTS types throws
// InvalidCastException in the cast below.
if (_engine is CngBlockEngine) {
((CngBlockEngine)_engine).EncryptSector(data, sector);
return;
}
((XtsTransform)_engine).EncryptSector(data, sector);
}
public void DecryptXtsSector(byte[] data, long sector) {
if (_engine is CngBlockEngine) {
((CngBlockEngine)_engine).DecryptSector(data, sector);
return;
}
((XtsTransform)_engine).DecryptSector(data, sector);
}
/// <summary>
/// Checks run in order: unknown name, then the DES gate, then FIPS-only rules. Under FIPS the
/// allowed ids are 0 (aes, aes-ccm, aes-ocb) and 15 (aes-gcm), plus 3DES when
/// TripleDesAllowedInFips is set.
/// </summary>
private void ValidateSymmetricAlgorithm(string algorithm, int keyLength, int ivLength, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, string options) {
bool skipAuthTag = options.Contains("AESGCMSkipVerifyAuthTag=true");
int id = GetSymmetricId(algorithm);
if (id == NoneState) {
throw new System.Security.Cryptography.CryptographicException("Could not create symmetric algorithm: \"" + algorithm + "\" not supported.");
}
// DES is gated by DesAllowed in every mode, not only FIPS.
if (id == HashKindOne && !CryptoFacade.IsDesEnabled()) {
throw new System.Security.Cryptography.CryptographicException("DES is deprecated.");
}
if (CryptoFacade.IsFipsMode()) {
if (skipAuthTag) {
throw new System.Security.Cryptography.CryptographicException("Cloud not skip verifying the authentication tag of AES-GCM in FIPS compliance mode.");
}
switch (id) {
case CipherZero: 
case AesGcmCipherId: 
{
break;
}

case HashKindTwo: 
{
if (!CryptoFacade.IsFipsOrAllowed()) {
throw new System.Security.Cryptography.CryptographicException("Symmetric algorithm \"" + algorithm + "\" is not supported in FIPS compliance mode.");
}
break;
}

default: 
{
throw new System.Security.Cryptography.CryptographicException("Symmetric algorithm \"" + algorithm + "\" is not supported in FIPS compliance mode.");
}

}
// The 8OFB test comes before the general OFB test so that OFB with FeedbackSize=8 gets its own
// message. OFB and CTS are refused for every allowed algorithm.
if (mode == System.Security.Cryptography.CipherMode.OFB && options.Contains("FeedbackSize=8")) {
throw new System.Security.Cryptography.CryptographicException("CipherMode 8OFB is not supported in FIPS compliance mode.");
}
if (mode == System.Security.Cryptography.CipherMode.OFB) {
throw new System.Security.Cryptography.CryptographicException("CipherMode OFB is not supported in .NET FIPS compliance mode.");
}
if (mode == System.Security.Cryptography.CipherMode.CTS) {
throw new System.Security.Cryptography.CryptographicException("CipherMode CTS is not supported in .NET FIPS compliance mode.");
}
}
}
public int GetSymmetricBlockSize() {
// Goes from id to name to block size in bits. An unknown id becomes an empty name and then -1.
return GetSymmetricBlockSizeById(_algorithmId);
}
/// <summary>
/// Returns [x, g^x mod m], with x built from bits/8 random bytes; for example, 256 bits gives 32
/// bytes. In FIPS or platform mode the pair comes from PlatformBigMath instead.
/// </summary>
public static BigIntValue[] ComputeLagrangeTerms(BigIntValue generator, BigIntValue modulus, int bits) {
if (CryptoFacade.IsFipsMode() || CryptoFacade.IsPlatformMode()) {
return PlatformBigMath.GenerateExponentPair(generator, modulus, bits);
}
BigIntValue[] result = new BigIntValue[2];
result[0] = new BigIntValue(1, CryptoFacade.GetRandomBytes(bits / 8));
result[1] = generator.ModPow(result[0], modulus);
return result;
}
/// <summary>
/// auxiliary is used only on the platform path. The managed path computes value^exponent mod
/// modulus directly.
/// </summary>
public static BigIntValue ComputeModularTerm(BigIntValue value, BigIntValue exponent, BigIntValue modulus, BigIntValue auxiliary) {
if (CryptoFacade.IsFipsMode() || CryptoFacade.IsPlatformMode()) {
return new BigIntValue(1, PlatformBigMath.ModPow(value, exponent, modulus, auxiliary));
}
return value.ModPow(exponent, modulus);
}
/// <summary>
/// Parameter sets 512, 768 and 1024 are accepted. Platform mode needs MlKemKeyBlob, managed mode
/// always derives from a 64-byte random seed, and with no mode set MlKemKeyBlob is used when
/// available with the seed path as fallback.
/// </summary>
public static byte[][] GenerateMlKemKeyPair(int parameterSet) {
switch (parameterSet) {
case 512: 
case 768: 
case 1024: 

{
if (CryptoFacade.IsFipsMode()) {
throw new System.Security.Cryptography.CryptographicException("MLKEM is not supported in FIPS compliant mode.");
}
if (CryptoFacade.IsPlatformMode() && !MlKemKeyBlob.IsAvailable()) {
throw new System.Security.Cryptography.CryptographicException("MLKEM is not supported in the platform implementation.");
}
if (CryptoFacade.IsManagedMode()) {
return CryptoFacade.GenerateMlKemKeyPairFromSeed(parameterSet, CryptoFacade.GetRandomBytes(64));
}
if (MlKemKeyBlob.IsAvailable()) {
return MlKemKeyBlob.GenerateKeyPair(parameterSet);
}
return CryptoFacade.GenerateMlKemKeyPairFromSeed(parameterSet, CryptoFacade.GetRandomBytes(64));
}

}
throw new System.Security.Cryptography.CryptographicException("Invalid parameter set");
}
/// <summary>
/// The seed must be 64 bytes and is checked before the mode flags. Platform mode throws here even
/// when MlKemKeyBlob is available, since seeded derivation goes only through KemApi.
/// </summary>
public static byte[][] GenerateMlKemKeyPairFromSeed(int parameterSet, byte[] seed) {
switch (parameterSet) {
case 512: 
case 768: 
case 1024: 

{
if (seed.Length != 64) {
throw new System.Security.Cryptography.CryptographicException("Invalid seed");
}
if (CryptoFacade.IsFipsMode()) {
throw new System.Security.Cryptography.CryptographicException("MLKEM is not supported in FIPS compliant mode.");
}
if (CryptoFacade.IsPlatformMode()) {
throw new System.Security.Cryptography.CryptographicException("MLKEM is not supported in the platform implementation.");
}
return KemApi.DeriveKeyPairWithSet(parameterSet, seed);
}

}
throw new System.Security.Cryptography.CryptographicException("Invalid parameter set");
}
/// <summary>
/// Same backend choice as key generation: FIPS refuses, platform mode needs MlKemKeyBlob, managed
/// mode uses KemApi, and otherwise MlKemKeyBlob is preferred.
/// </summary>
public static byte[][] EncapsulateMlKem(byte[] publicKey) {
if (CryptoFacade.IsFipsMode()) {
throw new System.Security.Cryptography.CryptographicException("MLKEM is not supported in FIPS compliant mode.");
}
if (CryptoFacade.IsPlatformMode() && !MlKemKeyBlob.IsAvailable()) {
throw new System.Security.Cryptography.CryptographicException("MLKEM is not supported in the platform implementation.");
}
if (CryptoFacade.IsManagedMode()) {
return KemApi.Encapsulate(publicKey);
}
if (MlKemKeyBlob.IsAvailable()) {
return MlKemKeyBlob.Encapsulate(publicKey);
}
return KemApi.Encapsulate(publicKey);
}
/// <summary>
/// Mirrors EncapsulateMlKem, so a private key must be used with a backend that can read its format.
/// </summary>
public static byte[] DecapsulateMlKem(byte[] privateKey, byte[] ciphertext) {
if (CryptoFacade.IsFipsMode()) {
throw new System.Security.Cryptography.CryptographicException("MLKEM is not supported in FIPS compliant mode.");
}
if (CryptoFacade.IsPlatformMode() && !MlKemKeyBlob.IsAvailable()) {
throw new System.Security.Cryptography.CryptographicException("MLKEM is not supported in the platform implementation.");
}
if (CryptoFacade.IsManagedMode()) {
return KemApi.Decapsulate(privateKey, ciphertext);
}
if (MlKemKeyBlob.IsAvailable()) {
return MlKemKeyBlob.Decapsulate(privateKey, ciphertext);
}
return KemApi.Decapsulate(privateKey, ciphertext);
}
public void AddEntropy(byte[] data, int offset, int count) {
// Needs a prior SeedRandomSource on this instance, since it casts _engine to CryptoRandom.
RandomEngine().AddEntropy(data, offset, count);
}
public void SeedRandomSource(string source) {
// Always replaces the engine with a new CryptoRandom, discarding any earlier state of any family.
_algorithmId = RandomId;
_engine = new CryptoRandom();
RandomEngine().Initialize(source);
}
public static byte[] GetRandomBytes(int count) {
// Static helpers draw from the shared generator, not from an instance seeded by SeedRandomSource.
return CryptoRandom.GetBytes(count);
}
public static void FillRandomBytes(byte[] buffer) {
FillRandomRange(buffer, 0, buffer.Length);
}
public static void FillRandomRange(byte[] buffer, int offset, int count) {
CryptoRandom.Fill(buffer, offset, count);
}
/// <summary>
/// Builds an int from 4 random bytes, most significant first, then clears the sign bit to give 0 to
/// int.MaxValue. Example: bytes FF 00 00 01 give 0xFF000001, masked to 0x7F000001.
/// </summary>
public static int NextRandomInt() {
byte[] bytes = CryptoFacade.GetRandomBytes(4);
int value = 0;
for (int i = 0; i < 4; i++) {
value = (value << 8) + (bytes[i] & 255);
}
return value & int.MaxValue;
}
/// <summary>
/// For a power-of-two bound the 31-bit value is scaled: bound*value&gt;&gt;31 keeps its top bits;
/// for example, bound 8 and value 0x40000000 give 4. Otherwise rejection sampling applies: current
/// - current%bound + (bound-1) overflows to negative when current lies in the final incomplete
/// block, and a new value is drawn so every remainder is equally likely. A bound of 0 or 1 takes
/// the first branch and yields 0.
/// </summary>
public static int NextRandomBelow(int bound) {
int value = CryptoFacade.NextRandomInt();
int mask = bound - 1;
if ((bound & mask) == 0) {
value = (int)((long)bound * value >> 31);
}
 else {
int current = value;
for (; current - (value = current % bound) + mask < 0; current = CryptoFacade.NextRandomInt()) {
}
}
return value;
}
/// <summary>
/// The hash name is uppercased first. FIPS or platform mode uses Pbkdf2Fips on Windows only, with a
/// 16-byte salt minimum under FIPS, and throws elsewhere. The default path gives Pbkdf2Generator
/// the key size in bits, for example keyLength 32 becomes 256.
/// </summary>
public static byte[] DerivePbkdf2Key(string hashName, byte[] password, byte[] salt, int iterations, int keyLength) {
hashName = hashName.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
if (CryptoFacade.IsFipsMode() || CryptoFacade.IsPlatformMode()) {
if (CryptoFacade.IsFipsMode() && salt.Length < 16) {
throw new System.Security.Cryptography.CryptographicException("Salt too short. FIPS mode requires that salt must be at least 16 bytes (128 bits), but the salt is only " + salt.Length.ToString() + " bytes.");
}
if (ByteConstants.IsWindows()) {
return Pbkdf2Fips.DeriveKeyPbkdf2Fips(iterations, hashName, password, salt, keyLength);
}
throw new System.Security.Cryptography.CryptographicException("FIPS compliant PBKDF2 is supported for Windows only.");
}
Pbkdf2Generator generator = new Pbkdf2Generator();
generator.SetHashName(hashName);
generator.SetKeySize(keyLength * 8);
generator.SetPassword(password);
generator.SetIterationCount(iterations);
generator.SetSalt(salt);
return generator.DeriveKey();
}
public static byte[] DeriveArgon2Key(int variant, byte[] password, byte[] salt, int passes, int memoryKib, int lanes, int outputLength) {
// Empty secret and associated data.
return DeriveArgon2KeyFull(variant, password, salt, passes, memoryKib, lanes, outputLength, new byte[]{}, new byte[]{});
}
/// <summary>
/// Refused in FIPS and platform mode. The hasher is configured through its setters, and the
/// password bytes are then passed to ComputeHash as its input.
/// </summary>
public static byte[] DeriveArgon2KeyFull(int variant, byte[] password, byte[] salt, int passes, int memoryKib, int lanes, int outputLength, byte[] secret, byte[] associatedData) {
if (CryptoFacade.IsFipsMode()) {
throw new System.Security.Cryptography.CryptographicException("Argon2 is not supported in FIPS mode.");
}
if (CryptoFacade.IsPlatformMode()) {
throw new System.Security.Cryptography.CryptographicException("Argon2 is not supported in this implementation.");
}
Argon2Hasher hasher = new Argon2Hasher();
hasher.SetVariant(variant);
hasher.SetPasses(passes);
hasher.SetMemoryKib(memoryKib);
hasher.SetLanes(lanes);
hasher.SetOutputLength(outputLength);
hasher.SetPassword(salt);
hasher.SetSecret(secret);
hasher.SetAssociatedData(associatedData);
return hasher.ComputeHash(password, 0, password.Length);
}
/// <summary>
/// Case-insensitive match giving 0, 1 or 2; any other name throws.
/// </summary>
public static int GetArgon2Type(string name) {
if (StringUtil.EqualsIgnoreCase(name, "Argon2d")) {
return 0;
}
else if (StringUtil.EqualsIgnoreCase(name, "Argon2i")) {
return 1;
}
else if (StringUtil.EqualsIgnoreCase(name, "Argon2id")) {
return 2;
}
else {
throw new System.Security.Cryptography.CryptographicException("Unsupported Argon2 type.");
}
}
public byte[] GetUmacTag() {
// Reads the tag from the UMAC engine, so SetUmacKey must have run on this instance.
return UmacEngine().GetTag();
}
public void SetUmacKey(byte[] key) {
// Default tag size 128.
SetUmacKeyWithTagSize(key, 128);
}
/// <summary>
/// Available only with neither mode flag set. An instance already in UMAC state keeps its
/// UmacAuthenticator and re-initialises it with the new key and tag size; otherwise a new one is
/// created.
/// </summary>
public void SetUmacKeyWithTagSize(byte[] key, int tagSize) {
if (!CryptoFacade.IsUmacAvailable()) {
throw new System.Security.Cryptography.CryptographicException("UMAC is not supported in " + (CryptoFacade.IsFipsMode() ? "FIPS mode." : "this implementation."));
}
if (_algorithmId != UmacId) {
_engine = new UmacAuthenticator();
}
_algorithmId = UmacId;
UmacEngine().Initialize(key, tagSize);
}
public void UpdateUmac(byte[] data) {
UmacEngine().Update(data);
}
public void UpdateUmacRange(byte[] data, int offset, int count) {
UmacEngine().UpdateRange(data, offset, count);
}
public void FinishUmac(byte[] nonce) {
// Passes the nonce to SetNonce; the tag itself is read separately through GetUmacTag.
UmacEngine().SetNonce(nonce);
}
/// <summary>
/// One-shot BLAKE2 with a caller-chosen output size. Any exception is wrapped in NativeException.
/// </summary>
public static byte[] ComputeBlake2(string algorithm, byte[] key, int outputSize, byte[] data) {
CryptoFacade facade = new CryptoFacade();
try {
facade.StartBlake2WithSize(algorithm, key, outputSize);
facade.AppendBlake2Data(data, true);
return facade.FinishBlake2();
}
catch (System.Exception ex) {
throw new NativeException(ex);
}
}
public void StartBlake2(string algorithm, byte[] key) {
// Default output size 256.
StartBlake2WithSize(algorithm, key, 256);
}
public void StartBlake2WithSize(string algorithm, byte[] key, int outputSize) {
// GetBlake2Id runs first, so an unsupported name throws before _engine is replaced.
_algorithmId = GetBlake2Id(algorithm);
_engine = new Blake2Hasher();
Blake2Engine().InitializeByName(algorithm, key, outputSize);
}
/// <summary>
/// Case-insensitive; only blake2b and blake2s are accepted, returning the ids shared with the plain
/// hash table.
/// </summary>
public static int GetBlake2Id(string algorithm) {
if (StringUtil.EqualsIgnoreCase(algorithm, "blake2b")) {
return Blake2bId;
}
else if (StringUtil.EqualsIgnoreCase(algorithm, "blake2s")) {
return Blake2sId;
}
else {
throw new System.Security.Cryptography.CryptographicException("Unsupported BLAKE2 type.");
}
}
public void AppendBlake2Data(byte[] data, bool final) {
// Always covers the whole array. Use repeated calls with final false for streaming.
Blake2Engine().HashBlock(data, 0, data.Length, final);
}
public byte[] FinishBlake2() {
return Blake2Engine().GetHashValue();
}
#pragma warning restore 169
#pragma warning restore 414
/// <summary>
/// Caches platform support per id in PlatformSupportCache: 0 unknown, 1 supported, 2 unsupported,
/// so each probe runs at most once per process. Lookup order is hash names, then HMAC names, then
/// the exact string AESCMAC; anything else throws NativeException. The hash, HMAC and CMAC ids do
/// not overlap, so one array serves all three.
/// </summary>
public static bool IsAlgorithmPlatformSupported(string algorithm) {
int id = CryptoFacade.GetHashId(algorithm);
if (id != CryptoFacade.NoneState) {
// Locking the shared array makes each check-and-set atomic across threads.
lock (CryptoFacade.PlatformSupportCache) {
if (CryptoFacade.PlatformSupportCache[id] == 0) {
CryptoFacade.PlatformSupportCache[id] = PlatformHash.IsSupported(algorithm) ? (byte)1 : (byte)2;
}
return CryptoFacade.PlatformSupportCache[id] == 1;
}
}
else {
id = CryptoFacade.GetHmacId(algorithm);
if (id != CryptoFacade.NoneState) {
lock (CryptoFacade.PlatformSupportCache) {
if (CryptoFacade.PlatformSupportCache[id] == 0) {
CryptoFacade.PlatformSupportCache[id] = PlatformHmac.IsSupported(algorithm) ? (byte)1 : (byte)2;
}
return CryptoFacade.PlatformSupportCache[id] == 1;
}
}
else if (algorithm.Equals("AESCMAC")) {
id = CryptoFacade.AesCmacId;
lock (CryptoFacade.PlatformSupportCache) {
if (CryptoFacade.PlatformSupportCache[id] == 0) {
CryptoFacade.PlatformSupportCache[id] = PlatformCmac.IsSupported(algorithm) ? (byte)1 : (byte)2;
}
return CryptoFacade.PlatformSupportCache[id] == 1;
}
}
else {
throw new NativeException(algorithm + " is not supported.");
}
}
}

/// <summary>
/// Unknown names throw NativeException. A known name is supported when PlatformAes handles the mode
/// or when IsCngCipherSupported accepts it.
/// </summary>
public static bool IsCipherSupportedOnPlatform(string algorithm, int keyLength, int ivLength, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, string options) {
if (CryptoFacade.GetSymmetricId(algorithm) != CryptoFacade.NoneState) {
if (PlatformAes.SupportsMode(algorithm, mode)) {
return true;
}
return CryptoFacade.IsCngCipherSupported(algorithm, ivLength, mode, options);
}
else {
throw new NativeException(algorithm + " is not supported.");
}
}
/// <summary>
/// Windows only: AES-GCM with a 12-byte IV, or plain aes in ECB, CBC, enum values 6 and 7, or CFB
/// (8-bit feedback always, full feedback when CngBlockEngine.SupportsFullCfb is set). aes-ccm and
/// aes-ocb are refused first even though they share the aes id.
/// </summary>
private static bool IsCngCipherSupported(string algorithm, int ivLength, System.Security.Cryptography.CipherMode mode, string options) {
if (algorithm.Equals("aes-ccm") || algorithm.Equals("aes-ocb")) {
return false;
}
int id = GetSymmetricId(algorithm);
if (ByteConstants.IsWindows()) {
if (id == AesGcmCipherId && ivLength == 12) {
return true;
}
else if (id == CipherZero) {
if (mode == System.Security.Cryptography.CipherMode.ECB || mode == System.Security.Cryptography.CipherMode.CBC || mode == (System.Security.Cryptography.CipherMode)6 || mode == (System.Security.Cryptography.CipherMode)7) {
return true;
}
else if (mode == System.Security.Cryptography.CipherMode.CFB) {
if (options.Contains("FeedbackSize=8")) {
return true;
}
else {
return CngBlockEngine.SupportsFullCfb;
}
}
}
}
return false;
}
public static bool IsNotFips() {
return !CryptoFacade.IsFipsMode();
}
public static bool IsManagedOnly() {
// True only when neither FIPS nor platform mode is on.
return !CryptoFacade.IsFipsMode() && !CryptoFacade.IsPlatformMode();
}
public static bool IsPlatformOnly() {
return !CryptoFacade.IsFipsMode() && !CryptoFacade.IsPlatformMode();
}
public static bool IsFipsAllowed() {
return !CryptoFacade.IsFipsMode();
}
public static bool IsFipsDisallowed() {
return !CryptoFacade.IsFipsMode();
}
public static bool IsNotPlatform() {
return !CryptoFacade.IsFipsMode() && !CryptoFacade.IsPlatformMode();
}
public static bool IsDesEnabled() {
return ByteConstants.DesAllowed;
}
public static bool IsFipsOrAllowed() {
// 3DES under FIPS needs TripleDesAllowedInFips; outside FIPS the result is always true.
return !CryptoFacade.IsFipsMode() || ByteConstants.TripleDesAllowedInFips;
}
public static bool IsNotFipsMode() {
return !CryptoFacade.IsFipsMode();
}
public static bool IsUmacAvailable() {
return !CryptoFacade.IsFipsMode() && !CryptoFacade.IsPlatformMode();
}
public static bool IsPkcs1Allowed() {
// PKCS #1 v1.5 encryption under FIPS needs Pkcs1AllowedInFips; outside FIPS it is always allowed.
return !CryptoFacade.IsFipsMode() || ByteConstants.Pkcs1AllowedInFips;
}
public static bool IsSha1SignatureAllowed() {
// SHA-1 signing under FIPS needs Sha1SigningAllowedInFips, and both RSA and DSA signing consult
// it.
return !CryptoFacade.IsFipsMode() || ByteConstants.Sha1SigningAllowedInFips;
}
/// <summary>
/// Lowercases the name and accepts hyphenated and unhyphenated spellings for the SHA family.
/// Unknown names give NoneState rather than throwing.
/// </summary>
private static int GetHashId(string algorithm) {
algorithm = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
if (algorithm.Equals("sha1") || algorithm.Equals("sha-1")) {
return CryptoFacade.Sha1Id;
}
else if (algorithm.Equals("md5")) {
return CryptoFacade.Md5Id;
}
else if (algorithm.Equals("sha256") || algorithm.Equals("sha-256")) {
return CryptoFacade.Sha256Id;
}
else if (algorithm.Equals("sha224") || algorithm.Equals("sha-224")) {
return CryptoFacade.Sha224Id;
}
else if (algorithm.Equals("sha512") || algorithm.Equals("sha-512")) {
return CryptoFacade.Sha512Id;
}
else if (algorithm.Equals("sha512/224") || algorithm.Equals("sha-512/224") || algorithm.Equals("sha512_224")) {
return CryptoFacade.Sha512_224Id;
}
else if (algorithm.Equals("sha512/256") || algorithm.Equals("sha-512/256") || algorithm.Equals("sha512_256")) {
return CryptoFacade.Sha512_256Id;
}
else if (algorithm.Equals("sha384") || algorithm.Equals("sha-384")) {
return CryptoFacade.Sha384Id;
}
else if (algorithm.Equals("sha3_224") || algorithm.Equals("sha3-224")) {
return CryptoFacade.Sha3_224Id;
}
else if (algorithm.Equals("sha3_256") || algorithm.Equals("sha3-256")) {
return CryptoFacade.Sha3_256Id;
}
else if (algorithm.Equals("sha3_384") || algorithm.Equals("sha3-384")) {
return CryptoFacade.Sha3_384Id;
}
else if (algorithm.Equals("sha3_512") || algorithm.Equals("sha3-512")) {
return CryptoFacade.Sha3_512Id;
}
else if (algorithm.Equals("keccak224")) {
return CryptoFacade.Keccak224Id;
}
else if (algorithm.Equals("keccak256")) {
return CryptoFacade.Keccak256Id;
}
else if (algorithm.Equals("keccak384")) {
return CryptoFacade.Keccak384Id;
}
else if (algorithm.Equals("keccak512")) {
return CryptoFacade.Keccak512Id;
}
else if (algorithm.Equals("shake128")) {
return CryptoFacade.Shake128Id;
}
else if (algorithm.Equals("shake256")) {
return CryptoFacade.Shake256Id;
}
else if (algorithm.Equals("md4")) {
return CryptoFacade.Md4Id;
}
else if (algorithm.Equals("md2")) {
return CryptoFacade.Md2Id;
}
else if (algorithm.Equals("md5sha1")) {
return CryptoFacade.Md5Sha1Id;
}
else if (algorithm.Equals("blake2b")) {
return CryptoFacade.Blake2bId;
}
else if (algorithm.Equals("blake2s")) {
return CryptoFacade.Blake2sId;
}
else if (algorithm.Equals("ripemd160") || algorithm.Equals("ripemd-160") || algorithm.Equals("md160")) {
return CryptoFacade.Ripemd160Id;
}
else {
return CryptoFacade.NoneState;
}
}
/// <summary>
/// Removes every hyphen after lowercasing, so HMAC-SHA-256 and hmacsha256 both map to HmacSha256Id.
/// </summary>
private static int GetHmacId(string algorithm) {
string name = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
name = name.Replace("-", "");
if (name.Equals("hmacsha1")) {
return CryptoFacade.HmacSha1Id;
}
else if (name.Equals("hmacmd5")) {
return CryptoFacade.HmacMd5Id;
}
else if (name.Equals("hmacsha256")) {
return CryptoFacade.HmacSha256Id;
}
else if (name.Equals("hmacsha224")) {
return CryptoFacade.HmacSha224Id;
}
else if (name.Equals("hmacsha384")) {
return CryptoFacade.HmacSha384Id;
}
else if (name.Equals("hmacsha512")) {
return CryptoFacade.HmacSha512Id;
}
else if (name.Equals("hmacripemd160")) {
return CryptoFacade.HmacRipemd160Id;
}
else if (name.Equals("hmacblake2s")) {
return CryptoFacade.HmacBlake2sId;
}
else {
return CryptoFacade.NoneState;
}
}
/// <summary>
/// aes-ccm and aes-ocb share CipherZero with aes, so code that must tell them apart compares names,
/// as IsCngCipherSupported does.
/// </summary>
private static int GetSymmetricId(string algorithm) {
string name = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
if (name.Equals("aes") || name.Equals("aes-ccm") || name.Equals("aes-ocb")) {
return CryptoFacade.CipherZero;
}
else if (name.Equals("3des") || name.Equals("tripledes")) {
return CryptoFacade.HashKindTwo;
}
else if (name.Equals("des")) {
return CryptoFacade.HashKindOne;
}
else if (name.Equals("rc2")) {
return CryptoFacade.HashKindEight;
}
else if (name.Equals("cast5") || name.Equals("cast128")) {
return CryptoFacade.HashKindThree;
}
else if (name.Equals("blowfish")) {
return CryptoFacade.HashKindFour;
}
else if (name.Equals("twofish")) {
return CryptoFacade.HashKindFive;
}
else if (name.Equals("idea")) {
return CryptoFacade.HashKindSix;
}
else if (name.Equals("rc4") || name.Equals("arcfour")) {
return CryptoFacade.HashKindSeven;
}
else if (name.Equals("tea")) {
return CryptoFacade.HashKindNine;
}
else if (name.Equals("xtea") || name.Equals("blocktea")) {
return CryptoFacade.XteaId;
}
else if (name.Equals("xxtea") || name.Equals("correctedblocktea")) {
return CryptoFacade.XxteaId;
}
else if (name.Equals("rijndael")) {
return CryptoFacade.RijndaelId;
}
else if (name.Equals("chacha20")) {
return CryptoFacade.ChaCha20Id;
}
else if (name.Equals("salsa20")) {
return CryptoFacade.Salsa20CipherId;
}
else if (name.Equals("aes-gcm")) {
return CryptoFacade.AesGcmCipherId;
}
else if (name.Equals("chacha20-poly1305")) {
return CryptoFacade.ChaCha20Poly1305Id;
}
else {
return CryptoFacade.NoneState;
}
}
/// <summary>
/// Inverse of GetSymmetricId, returning one spelling per id; CipherZero maps back to plain aes.
/// Unknown ids give an empty string, which the block-size lookup turns into -1.
/// </summary>
private static string GetSymmetricName(int id) {
if (id == CryptoFacade.CipherZero) {
return "aes";
}
else if (id == CryptoFacade.HashKindTwo) {
return "3des";
}
else if (id == CryptoFacade.HashKindOne) {
return "des";
}
else if (id == CryptoFacade.HashKindEight) {
return "rc2";
}
else if (id == CryptoFacade.HashKindThree) {
return "cast5";
}
else if (id == CryptoFacade.HashKindFour) {
return "blowfish";
}
else if (id == CryptoFacade.HashKindFive) {
return "twofish";
}
else if (id == CryptoFacade.HashKindSix) {
return "idea";
}
else if (id == CryptoFacade.HashKindSeven) {
return "rc4";
}
else if (id == CryptoFacade.HashKindNine) {
return "tea";
}
else if (id == CryptoFacade.XteaId) {
return "xtea";
}
else if (id == CryptoFacade.XxteaId) {
return "xxtea";
}
else if (id == CryptoFacade.RijndaelId) {
return "rijndael";
}
else if (id == CryptoFacade.ChaCha20Id) {
return "chacha20";
}
else if (id == CryptoFacade.Salsa20CipherId) {
return "salsa20";
}
else if (id == CryptoFacade.AesGcmCipherId) {
return "aes-gcm";
}
else if (id == CryptoFacade.ChaCha20Poly1305Id) {
return "chacha20-poly1305";
}
else {
return "";
}
}
/// <summary>
/// Default key size in bits per cipher name; -1 for unknown names.
/// </summary>
public static int GetSymmetricKeySizeByName(string algorithm) {
string name = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
if (name.Equals("aes") || name.Equals("aes-ccm") || name.Equals("aes-ocb")) {
return 256;
}
else if (name.Equals("3des") || name.Equals("tripledes")) {
return 128;
}
else if (name.Equals("des")) {
return 64;
}
else if (name.Equals("rc2")) {
return 64;
}
else if (name.Equals("cast5") || name.Equals("cast128")) {
return 128;
}
else if (name.Equals("blowfish")) {
return 128;
}
else if (name.Equals("twofish")) {
return 256;
}
else if (name.Equals("idea")) {
return 128;
}
else if (name.Equals("rc4") || name.Equals("arcfour")) {
return 128;
}
else if (name.Equals("tea")) {
return 128;
}
else if (name.Equals("xtea") || name.Equals("blocktea")) {
return 128;
}
else if (name.Equals("xxtea") || name.Equals("correctedblocktea")) {
return 128;
}
else if (name.Equals("rijndael")) {
return 256;
}
else if (name.Equals("chacha20")) {
return 256;
}
else if (name.Equals("salsa20")) {
return 256;
}
else if (name.Equals("aes-gcm")) {
return 256;
}
else if (name.Equals("chacha20-poly1305")) {
return 256;
}
else {
return CryptoFacade.NoneState;
}
}
public static int GetSymmetricBlockSizeById(int id) {
return CryptoFacade.GetSymmetricBlockSizeByName(CryptoFacade.GetSymmetricName(id));
}
/// <summary>
/// Block size in bits per name. The stream ciphers get fixed values: 64 for rc4, and 512 for
/// chacha20 and salsa20, their 64-byte keystream block.
/// </summary>
public static int GetSymmetricBlockSizeByName(string algorithm) {
string name = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
if (name.Equals("aes") || name.Equals("aes-ccm") || name.Equals("aes-ocb")) {
return 128;
}
else if (name.Equals("3des") || name.Equals("tripledes")) {
return 64;
}
else if (name.Equals("des")) {
return 64;
}
else if (name.Equals("rc2")) {
return 64;
}
else if (name.Equals("cast5") || name.Equals("cast128")) {
return 64;
}
else if (name.Equals("blowfish")) {
return 64;
}
else if (name.Equals("twofish")) {
return 128;
}
else if (name.Equals("idea")) {
return 64;
}
else if (name.Equals("rc4") || name.Equals("arcfour")) {
return 64;
}
else if (name.Equals("tea")) {
return 64;
}
else if (name.Equals("xtea") || name.Equals("blocktea")) {
return 64;
}
else if (name.Equals("xxtea") || name.Equals("correctedblocktea")) {
return 64;
}
else if (name.Equals("rijndael")) {
return 128;
}
else if (name.Equals("chacha20")) {
return 512;
}
else if (name.Equals("salsa20")) {
return 512;
}
else if (name.Equals("aes-gcm")) {
return 128;
}
else if (name.Equals("chacha20-poly1305")) {
return 128;
}
else {
return CryptoFacade.NoneState;
}
}
public static bool IsValidSymmetricKeySize(string algorithm, int size) {
return CryptoFacade.IsValidKeySizeById(GetSymmetricId(algorithm), size);
}
/// <summary>
/// Checks size against minimum, maximum and step, where step 0 means only the range check. rc4,
/// chacha20, chacha20-poly1305 and salsa20 skip the check and always pass. An id with no entry
/// keeps the range 0 to 0, so only size 0 passes. Example: xxtea accepts 96 (96 % 32 = 0) but
/// rejects 80.
/// </summary>
public static bool IsValidKeySizeById(int id, int size) {
int minimum = 0;
int maximum = 0;
int step = 0;
if (id == CipherZero || id == AesGcmCipherId) {
minimum = 128;
maximum = 128;
step = 0;
}
else if (id == HashKindOne) {
minimum = 64;
maximum = 64;
step = 0;
}
else if (id == HashKindSix) {
minimum = 64;
maximum = 64;
step = 0;
}
else if (id == HashKindEight) {
minimum = 64;
maximum = 64;
step = 0;
}
else if (id == HashKindSeven) {
minimum = 8;
maximum = 2048;
step = 8;
}
else if (id == HashKindTwo) {
minimum = 64;
maximum = 64;
step = 0;
}
else if (id == HashKindFour) {
minimum = 64;
maximum = 64;
step = 0;
}
else if (id == HashKindFive) {
minimum = 128;
maximum = 128;
step = 0;
}
else if (id == HashKindThree) {
minimum = 64;
maximum = 64;
step = 0;
}
else if (id == HashKindNine) {
minimum = 64;
maximum = 64;
step = 0;
}
else if (id == XteaId) {
minimum = 64;
maximum = 64;
step = 0;
}
else if (id == XxteaId) {
minimum = 64;
maximum = int.MaxValue;
step = 32;
}
else if (id == RijndaelId) {
minimum = 128;
maximum = 256;
step = 64;
}
else if (id == ChaCha20Id) {
minimum = 512;
maximum = 512;
step = 0;
}
else if (id == ChaCha20Poly1305Id) {
minimum = 512;
maximum = 512;
step = 0;
}
else if (id == Salsa20CipherId) {
minimum = 512;
maximum = 512;
step = 0;
}
switch (id) {
case HashKindSeven: 
case ChaCha20Id: 
case ChaCha20Poly1305Id: 
case Salsa20CipherId: 
{
break;
}

default: 
{
if (size < minimum || size > maximum || step != 0 && size % step != 0) {
return false;
}
break;
}

}
return true;
}
public static bool IsValidSymmetricKeySizeByName(string algorithm, int keySize) {
return CryptoFacade.IsValidKeySizeByIdAndMode(GetSymmetricId(algorithm), keySize);
}
/// <summary>
/// Every id is range-checked here. The lower bounds for rc2, rc4, blowfish and cast5 drop below 112
/// bits when WeakKeysAllowed is set. Example: 3des accepts 128 and 192 (step 64) but not 160, and
/// blowfish with weak keys off accepts any size from 112 to 448.
/// </summary>
public static bool IsValidKeySizeByIdAndMode(int id, int keySize) {
int minimum = 0;
int maximum = 0;
int step = 0;
if (id == CipherZero || id == RijndaelId) {
minimum = 128;
maximum = 256;
step = 64;
}
else if (id == AesGcmCipherId) {
minimum = 128;
maximum = 256;
step = 8;
}
else if (id == HashKindOne) {
minimum = 64;
maximum = 64;
step = 0;
}
else if (id == HashKindSix) {
minimum = 128;
maximum = 128;
step = 0;
}
else if (id == HashKindEight) {
minimum = ByteConstants.WeakKeysAllowed ? 8 : 112;
maximum = 128;
step = 8;
}
else if (id == HashKindSeven) {
minimum = ByteConstants.WeakKeysAllowed ? 8 : 112;
maximum = 2048;
step = 8;
}
else if (id == HashKindTwo) {
minimum = 128;
maximum = 192;
step = 64;
}
else if (id == HashKindFour) {
minimum = ByteConstants.WeakKeysAllowed ? 32 : 112;
maximum = 448;
step = 1;
}
else if (id == HashKindFive) {
minimum = 128;
maximum = 256;
step = 8;
}
else if (id == HashKindThree) {
minimum = ByteConstants.WeakKeysAllowed ? 40 : 112;
maximum = 128;
step = 8;
}
else if (id == HashKindNine || id == XteaId || id == XxteaId) {
minimum = 128;
maximum = 128;
step = 0;
}
else if (id == ChaCha20Id || id == ChaCha20Poly1305Id) {
minimum = 256;
maximum = 256;
step = 0;
}
else if (id == Salsa20CipherId) {
minimum = 128;
maximum = 256;
step = 128;
}
if (keySize < minimum || keySize > maximum || step != 0 && keySize % step != 0) {
return false;
}
return true;
}
/// <summary>
/// Left-pads with zeros or drops leading bytes to reach length. Empty input is returned as it is,
/// and an array of the right length is returned as the same instance, not a copy. Example: [a,b,c]
/// to 5 gives [0,0,a,b,c], and 5 bytes to 3 keep the last three.
/// </summary>
public static byte[] PadOrTrimBytes(int length, byte[] data) {
if (data.Length == 0) {
return data;
}
if (data.Length == length) {
return data;
}
if (data.Length < length) {
byte[] padded = new byte[length]; 
System.Array.Copy(data, 0, padded, length - data.Length, data.Length);
return padded;
}
else {
byte[] trimmed = new byte[length]; 
System.Array.Copy(data, data.Length - length, trimmed, 0, length);
return trimmed;
}
}
/// <summary>
/// One status byte per algorithm id, indexed directly by the id; 64 slots cover the highest id
/// looked up here, AesCmacId at 60.
/// </summary>
private static readonly byte[] PlatformSupportCache = new byte[64];
}
}
