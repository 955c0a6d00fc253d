/*
 * Wraps a key held by the Windows CryptoAPI or CNG (certificate contexts, key containers, key and
 * provider handles) behind the library's generic key interface. Key material comes in through
 * SetKeyProp, ImportPublic, ImportSecret, Generate or a certificate context. RSA and DSA imports
 * pick a provider entry, create a key container and import a CryptoAPI key blob, while a symmetric
 * value stays in fields until ImportSymmetricKey turns it into a handle. Private material is read
 * back by acquiring a provider context, optionally from a per-key cache that holds its own
 * reference, then exporting and parsing the blob. The native handles are shared state across all
 * methods: ownsProvHandle decides who releases provHandle, containerCreated and persistent decide
 * whether a container is removed, and Reset releases everything, run once from Dispose through
 * ReleaseKey.
 */
using sbx240;
using sbx240.energy.sbx;
using sbx240J;
using System;
using System.Runtime.InteropServices;
using System.Security;
namespace sbx240J
{
internal sealed partial class Win32CryptoKey : SBCryptoProv.TElCustomCryptoKey
{
/// <summary>
/// Reset frees certContext with CertFreeCertificateContext, so a context stored here through
/// SetKeyProp or Clone becomes this key's to release. privateKeyBlob holds either the caller's
/// bytes from ImportSecret or the parsed key data from ExportPrivateKey. publicKeyBlob likewise
/// comes from ImportPublic or ExportPublicKey, and UpdatePublicKeyValues reads it.
/// </summary>
protected internal nint certContext; protected internal byte[] privateKeyBlob; protected internal byte[] publicKeyBlob;

/// <summary>
/// Passed as the last flag to the SBRSA DecodePublicKey call in UpdatePublicKeyValues; set through
/// the RSA_RAWKEY property and cleared by Reset.
/// </summary>
protected internal bool rawPublicKey;

/// <summary>
/// Modulus bytes filled by ImportRSAPrivateKey, ImportRSAPublicKey or UpdatePublicKeyValues and
/// compared by Equals; Reset leaves the contents in place.
/// </summary>
protected internal byte[] rsaModulus;

/// <summary>
/// dsaP, like dsaQ, dsaG and dsaY, is set one value at a time through SetKeyProp, and
/// UpdateDSAPublicKey imports them only once all four are non-empty.
/// </summary>
protected internal byte[] rsaExponent; protected internal byte[] dsaP;
protected internal byte[] dsaQ; protected internal byte[] dsaG;

protected internal byte[] dsaY;

/// <summary>
/// Numeric algorithm id that selects the branch in nearly every method; Reset sets it to 32767, so
/// Generate saves and restores it around its own Reset call.
/// </summary>
protected internal int algorithm;

/// <summary>
/// keyHandle is destroyed with CryptDestroyKey whenever it is replaced. provHandle is released only
/// while ownsProvHandle is true, through the CNG storage-provider release when cngKeyHandle is also
/// set. cachedProvHandle keeps one reference of its own that AcquireKeyContext adds.
/// extraProvHandle is released by Reset and DestroyPrivateKeyContainer, add-ref'd by Clone and
/// given PINs by SetKeyProp.
/// </summary>
protected internal nint keyHandle; protected internal nint provHandle; protected internal nint cngKeyHandle; protected internal nint cachedProvHandle; protected internal nint extraProvHandle;

/// <summary>
/// Key spec recorded with cachedProvHandle and handed to callers that take the cached context;
/// Reset and DestroyPrivateKeyContainer zero it.
/// </summary>
protected internal uint cachedKeySpec;

/// <summary>
/// cachedCngKeyHandle belongs to the cache and is freed by Reset. ownsProvHandle starts true and is
/// cleared by ImportSymmetricKey, which borrows the caller's context. containerNameProp and
/// providerNameProp come from SetKeyProp and override names from a certificate or provider entry,
/// while containerName is the container this key created. The two PINs are pushed to open contexts
/// by AssignPins and SetKeyProp. saltSize returns to 20 on Reset.
/// </summary>
protected internal nint cachedCngKeyHandle; protected internal byte[] symmetricValue; protected internal byte[] initVector; protected internal byte[] strLabel; protected internal int saltSize; protected internal bool ownsProvHandle; protected internal int provType; protected internal string provName; protected internal string containerName; protected internal string providerNameProp; protected internal string containerNameProp; protected internal byte[] keyExchangePin; protected internal byte[] signaturePin;

/// <summary>
/// Set by ImportSecret; GetIsSecret reports it for keys whose handle lives in a named container.
/// </summary>
protected internal bool secretImported;

protected internal bool secretGenerated;

/// <summary>
/// Becomes true once CreatePrivateKeyContainer succeeds. Reset, ImportPublic, ImportSecret and
/// UpdateDSAPublicKey call DestroyPrivateKeyContainer only while it is true and containerName is
/// non-empty. Clone gives copies false.
/// </summary>
protected internal bool containerCreated;

/// <summary>
/// Set by Persistentiate. While it is true, DestroyPrivateKeyContainer skips its final acquire call
/// on the container name. CreatePrivateKeyContainer and Reset set it back to false.
/// </summary>
protected internal bool persistent;

/// <summary>
/// keySpec comes from the certificate's key-provider info or is forced to 2 by
/// AcquireKeyContextAES; pubKeySpec is recorded only by AcquireCertificateContextPub.
/// </summary>
protected internal uint keySpec; protected internal uint pubKeySpec;

/// <summary>
/// Lets ReleaseKey run its work once; Dispose checks it as well.
/// </summary>
protected internal bool released;

/// <summary>
/// Created in the constructor before Reset runs, because Reset calls its Reset method; ReleaseKey
/// frees it.
/// </summary>
protected internal SBECCommon.TElECDomainParameters domainParams;

/// <summary>
/// True once both qx and qy are non-empty, or after a 64-byte EC_Q for algorithm 29706; GetIsPublic
/// relies on it when CN(algorithm) holds.
/// </summary>
protected internal bool hasPublicPoint;

/// <summary>
/// Set when SetKeyProp receives a non-empty EC_D value, cleared by an empty one.
/// </summary>
protected internal bool hasPrivateValue;

/// <summary>
/// Point coordinates, the encoded point as received, and the private value; GetCngEccPublicKeyBlob
/// and Equals read qx and qy.
/// </summary>
protected internal byte[] qx; protected internal byte[] qy; protected internal byte[] qPoint; protected internal byte[] dValue;

/// <summary>
/// Set from the leading format byte of an EC_Q value or directly through its own property.
/// </summary>
protected internal bool compressPoints;

protected internal bool hybridPoints;

/// <summary>
/// hashAlgorithm is looked up from an OID with GetHashAlgorithmByOID; the GOST parameter set is
/// also copied into domainParams.CurveOID.
/// </summary>
protected internal bool ecFlag; protected internal int hashAlgorithm; protected internal byte[] gostParamSet; protected internal byte[] gostDigestParamSet; protected internal byte[] gostEncryptionParamSet;
/// <summary>
/// Reads the private key of the certificate-backed key into privateKeyBlob, or with checkOnly only
/// tests that an export would yield bytes. With no certificate context it returns false at once;
/// otherwise LoadPrivateKeyFromContext does the work.
/// </summary>
[SecuritySafeCritical]
protected internal bool LoadPrivateKey(bool checkOnly = false)
{
nint certStore = default(nint); bool result = false; System.IntPtr context = GetCertContext(ref certStore);
if (context == System.IntPtr.Zero) return result;
return LoadPrivateKeyFromContext(context, checkOnly);
}
/// <summary>
/// Returns certContext unchanged and, when it is non-zero, marshals the native CERT_CONTEXT to
/// report its hCertStore through certStore. A zero context leaves certStore untouched.
/// </summary>
[SecuritySafeCritical]
protected internal nint GetCertContext(ref nint certStore)
{
System.IntPtr context = certContext;
if (context != System.IntPtr.Zero)
{
SBWinCrypt.CERT_CONTEXT info = new SBWinCrypt.CERT_CONTEXT(); Marshal.PtrToStructure(context, info); certStore = info.hCertStore;}
return context;
}
/// <summary>
/// Acquires a provider context through AcquireKeyContext, honouring the cache option, then fetches
/// a user key and exports it with ExportPrivateKey. Returns false when acquisition fails or when
/// neither key spec yields a user key.
/// </summary>
[SecuritySafeCritical]
protected internal bool LoadPrivateKeyFromContext(nint context, bool checkOnly = false)
{
nint userKey = default(nint); bool result = false; uint usedKeySpec = (uint)0; nint prov = (nint)0; nint cngKey = (nint)0;
// The spec the context was acquired with is tried first and the other one second: usedKeySpec 2
// falls back to 1, while 1, or any other value, falls back to 2.
if (AcquireKeyContext(ref prov, ref usedKeySpec, ref cngKey, false, GetCacheKeyContexts())) { uint altKeySpec; if (usedKeySpec == 2u) { altKeySpec = (uint)1; } else { altKeySpec = (uint)2; }
try
{
// Each user key is destroyed in its own finally block right after the export, so no key handle
// outlives this call even when ExportPrivateKey throws.
if (SBWinCrypt.__Global.CryptGetUserKey(prov, usedKeySpec, ref userKey) != (uint)0)
{
try
{
result = ExportPrivateKey(prov, userKey, checkOnly);}
finally
{
SBWinCrypt.__Global.CryptDestroyKey(userKey);}
}
else
{
if (SBWinCrypt.__Global.CryptGetUserKey(prov, altKeySpec, ref userKey) != (uint)0)
{
try
{
result = ExportPrivateKey(prov, userKey, checkOnly);}
finally
{
SBWinCrypt.__Global.CryptDestroyKey(userKey);}
}
}
}
finally
{
// Debug lines are written only when a dumper is installed and its level is not ddlNone; the same
// guard wraps all logging in this class.
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
{
SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "LoadPrivateKeyFromContext", "Releasing context (9)");
}
// Whether the context came from the cache or was freshly acquired, the caller got its own
// reference (AcquireKeyContext adds one on the cached path). That is why it is always released
// here, with the CNG release for a CNG storage provider.
if (prov != (nint)0) { if (cngKey != (nint)0) SBCryptoProvWin32.__Global.dE().FreeCNGStorageProvider(prov); else SBWinCrypt.__Global.CryptReleaseContext(prov, (uint)0); }
// A CNG key handed out from the cache still belongs to the cache.
if (cngKey != (nint)0 && cngKey != cachedCngKeyHandle) SBWinCrypt.__Global.NCryptFreeObject(cngKey);
}
}
return result;
}
/// <summary>
/// Exports the key's private blob from CryptoAPI and stores the parsed key data in privateKeyBlob.
/// CryptExportKey runs twice: first with a null buffer to learn the size, then into a CoTaskMem
/// buffer of that size. With checkOnly it stops after the first call and reports whether the size
/// is non-zero. GetIsExportable relies on this to test exportability without keeping any key bytes.
/// </summary>
[SecuritySafeCritical]
protected internal bool ExportPrivateKey(nint prov, nint key, bool checkOnly = false)
{
byte[] paramBuf = null; byte[] blob = null; nint hash = default(nint); byte[] password = null; SBUtils.__Global.SetLength(ref password, 0);
bool result = true; uint blobSize = (uint)0; nint exportKey = (nint)0;
GCHandle handle; uint algId;
if (algorithm == 29700)
{
SBWinCrypt.__Global.CryptCreateHash(prov, 32798u, (nint)0, (uint)0, ref hash);
password = SBUtils.__Global.BytesOfString("password");
handle = GCHandle.Alloc(password, GCHandleType.Pinned);
try
{
SBWinCrypt.__Global.CryptHashData(hash, Marshal.UnsafeAddrOfPinnedArrayElement(password, 0), (uint)(password != null ? password.Length : 0), (uint)0);
}
finally
{
handle.Free();}
algId = (uint)26143;
SBUtils.__Global.SetLength(ref paramBuf, 4);
paramBuf[0] = (byte)(algId & (uint)255);
paramBuf[1] = (byte)(algId >> 8 & (uint)255);
paramBuf[2] = (byte)(algId >> 16 & (uint)255);
paramBuf[3] = (byte)(algId >> 24);
handle = GCHandle.Alloc(paramBuf, GCHandleType.Pinned);
try
{
SBWinCrypt.__Global.CryptSetKeyParam(exportKey, 7u, Marshal.UnsafeAddrOfPinnedArrayElement(paramBuf, 0), (uint)0);
}
finally
{
handle.Free();}
}
// A failed size query means the key cannot be exported, and the method returns false before any
// buffer is allocated.
if (SBWinCrypt.__Global.CryptExportKey(key, exportKey, 7u, (uint)0, System.IntPtr.Zero, ref blobSize) == (uint)0)
{
result = false;
return result;
}
if (checkOnly)
{
result = blobSize != (uint)0;
return result;
}
SBUtils.__Global.SetLength(ref blob, (int)blobSize);
// The unmanaged buffer is freed in the finally block, whatever the export or parse does.
nint buffer = Marshal.AllocCoTaskMem((int)blobSize);
try
{
if (SBWinCrypt.__Global.CryptExportKey(key, exportKey, 7u, (uint)0, buffer, ref blobSize) != (uint)0)
{
int keySize = 0;
// The second export may report a smaller size than the first, so blob is resized to the amount
// actually written before copying.
SBUtils.__Global.SetLength(ref blob, (int)blobSize);
Marshal.Copy(buffer, blob, 0, (int)blobSize);
byte[] keyData = null; int blobType;
// ParseMSKeyBlob runs first with an empty output to obtain keySize, then again into a buffer of
// that length; only a return of 0 from the second call counts as success.
SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keySize, out blobType);
SBUtils.__Global.SetLength(ref keyData, keySize);
int parseResult = SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keySize, out blobType);
// A clone is stored, so the working arrays can be cleared without touching privateKeyBlob.
if (parseResult == 0) { privateKeyBlob = SBBufferUtils.__Global.CloneArray(keyData); } else { result = false; }
}
else
{
result = false;
}
}
finally
{
// The temporary copy of the raw exported blob is cut to zero length before the unmanaged buffer is
// freed.
SBUtils.__Global.SetLength(ref blob, 0);
Marshal.FreeCoTaskMem(buffer);
}
return result;
}
/// <summary>
/// Same two-step export and two-step parse as ExportPrivateKey, but with blob type 6 and no export
/// key. The parsed data replaces publicKeyBlob, and any failed export or parse returns false.
/// </summary>
[SecuritySafeCritical]
protected internal bool ExportPublicKey(nint prov, nint key)
{
byte[] blob = null; bool result = true; uint blobSize = (uint)0; if (SBWinCrypt.__Global.CryptExportKey(key, 0, (uint)6, (uint)0, System.IntPtr.Zero, ref blobSize) == (uint)0)
{
result = false;
return result;
}
SBUtils.__Global.SetLength(ref blob, (int)blobSize);
nint buffer = Marshal.AllocCoTaskMem((int)blobSize);
try
{
if (SBWinCrypt.__Global.CryptExportKey(key, 0, (uint)6, (uint)0, buffer, ref blobSize) != (uint)0)
{
int keySize = 0;
SBUtils.__Global.SetLength(ref blob, (int)blobSize);
Marshal.Copy(buffer, blob, 0, (int)blobSize);
byte[] keyData = null; int blobType;
SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keySize, out blobType);
SBUtils.__Global.SetLength(ref keyData, keySize);
int parseResult = SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keySize, out blobType);
if (parseResult == 0) { publicKeyBlob = SBBufferUtils.__Global.CloneArray(keyData); } else { result = false; }
}
else
{
result = false;
}
}
finally
{
SBUtils.__Global.SetLength(ref blob, 0);
Marshal.FreeCoTaskMem(buffer);
}
return result;
}
/// <summary>
/// Opens a provider context for the certificate's key container with provider type 24 and no
/// provider name, and stores it in prov. Returns false at once when there is no certificate
/// context.
/// </summary>
[SecuritySafeCritical]
protected internal bool AcquireCertificateContextAES(ref nint prov)
{
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextAES", "Start"); }
// The property is read in two calls: the first, with a null buffer, fills size; the second fills a
// CoTaskMem buffer of that size, which is then marshalled into _CRYPT_KEY_PROV_INFO.
bool result = false; if (certContext == System.IntPtr.Zero) return result; uint size = (uint)0; SBWinCrypt.__Global.CertGetCertificateContextProperty(certContext, 2u, System.IntPtr.Zero, ref size);
nint buffer = Marshal.AllocCoTaskMem((int)size);
try
{
if (SBWinCrypt.__Global.CertGetCertificateContextProperty(certContext, 2u, buffer, ref size) != (uint)0)
{
SBWinCrypt._CRYPT_KEY_PROV_INFO info = new SBWinCrypt._CRYPT_KEY_PROV_INFO(); Marshal.PtrToStructure(buffer, info);

string container;
// A container name set through SetKeyProp wins; an empty or null containerNameProp falls back to
// the name stored in the certificate property.
if ((containerNameProp != null ? containerNameProp.Length : 0) == 0)
{
container = Marshal.PtrToStringUni(info.pwszContainerName);}
else
{
container = containerNameProp;}

result = !(SBWinCrypt.__Global.CryptAcquireContext(ref prov, container, null, 24u, info.dwFlags) == (uint)0);
// keySpec is taken from the property even when acquisition fails; PINs are assigned only to a
// context that was actually opened.
keySpec = info.dwKeySpec; if (result) { AssignPins(prov); }
}
}
finally
{
Marshal.FreeCoTaskMem(buffer);
}
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) { if (result) { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextAES", "Result=true"); } else { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextAES", "Result=false"); } }
return result;
}
/// <summary>
/// Opens containerName, not the property name, with provider type 24 and flags 0. It always sets
/// keySpec to 2, whether or not the acquire succeeds.
/// </summary>
[SecuritySafeCritical]
protected internal bool AcquireKeyContextAES(ref nint prov)
{
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireKeyContextAES", "Start"); }
bool result = !(SBWinCrypt.__Global.CryptAcquireContext(ref prov, containerName, null, 24u, (uint)0) == (uint)0); keySpec = (uint)2; if (result) { AssignPins(prov); }
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) { if (result) { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireKeyContextAES", "Result=true"); } else { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireKeyContextAES", "Result=false"); } }
return result;
}
/// <summary>
/// Works like AcquireCertificateContextAES, but also takes the provider name from providerNameProp
/// or the certificate. It uses the certificate's own provider type, passes flags 0 and records the
/// key spec in pubKeySpec instead of keySpec.
/// </summary>
[SecuritySafeCritical]
protected internal bool AcquireCertificateContextPub(ref nint prov)
{
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextPub", "Start"); }
bool result = false; if (certContext == System.IntPtr.Zero) return result; uint size = (uint)0; SBWinCrypt.__Global.CertGetCertificateContextProperty(certContext, 2u, System.IntPtr.Zero, ref size);
nint buffer = Marshal.AllocCoTaskMem((int)size);
try
{
if (SBWinCrypt.__Global.CertGetCertificateContextProperty(certContext, 2u, buffer, ref size) != (uint)0)
{
SBWinCrypt._CRYPT_KEY_PROV_INFO info = new SBWinCrypt._CRYPT_KEY_PROV_INFO(); Marshal.PtrToStructure(buffer, info);

string container;
if ((containerNameProp != null ? containerNameProp.Length : 0) == 0)
{
container = Marshal.PtrToStringUni(info.pwszContainerName);}
else
{
container = containerNameProp;}

string provider;
if ((providerNameProp != null ? providerNameProp.Length : 0) == 0)
{
provider = Marshal.PtrToStringUni(info.pwszProvName);}
else
{
provider = providerNameProp;}

result = !(SBWinCrypt.__Global.CryptAcquireContext(ref prov, container, provider, info.dwProvType, (uint)0) == (uint)0);
pubKeySpec = info.dwKeySpec; if (result) { AssignPins(prov); }
}
}
finally
{
Marshal.FreeCoTaskMem(buffer);
}
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) { if (result) { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextPub", "Result=true"); } else { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextPub", "Result=false"); } }
return result;
}
/// <summary>
/// Hands the caller a provider context, plus a CNG key when the context is a CNG storage provider.
/// With forceNew set or useCache false, it just calls u and leaves the cache alone. With caching
/// on, an existing cachedProvHandle is returned with one extra reference, so the caller can release
/// its copy as LoadPrivateKeyFromContext does. Otherwise u is called and its result becomes the
/// cache.
/// </summary>
[SecuritySafeCritical]
protected internal bool AcquireKeyContext(ref nint prov, ref uint usedKeySpec, ref nint cngKey, bool forceNew, bool useCache)
{
// cngKey is cleared first, so a caller never sees a stale CNG handle on a path that sets none.
cngKey = (nint)0; bool result; if (forceNew || !useCache)
{
result = u(ref prov, ref cngKey, forceNew);
if (result) usedKeySpec = keySpec;}
else
{
if (cachedProvHandle != (nint)0)
{
prov = cachedProvHandle; usedKeySpec = cachedKeySpec;
// The reference is added with the call that matches the cached handle: CryptContextAddRef for a
// CryptoAPI context, the CNG storage-provider add-ref when a cached CNG key exists.
if (!IsCachedCngProv())
{
SBWinCrypt.__Global.CryptContextAddRef(prov, (nint)0, 0);}
else
{
cngKey = cachedCngKeyHandle;
SBCryptoProvWin32.__Global.dE().CNGStorageProviderAddRef(prov);}
result = true;
}
else
{
result = u(ref prov, ref cngKey, forceNew);
if (result && prov != System.IntPtr.Zero)
{
// A second reference is added because the cache and the caller each release one. From here the
// cache also owns the CNG key: cngKey equals cachedCngKeyHandle, so the caller does not free it
// and Reset does.
usedKeySpec = keySpec; cachedProvHandle = prov; cachedCngKeyHandle = cngKey; if (!IsCachedCngProv()) { SBWinCrypt.__Global.CryptContextAddRef(prov, (nint)0, 0); } else { SBCryptoProvWin32.__Global.dE().CNGStorageProviderAddRef(prov); } cachedKeySpec = keySpec;}
}
}
return result;
}
/// <summary>
/// Refreshes the derived public values from publicKeyBlob. Nothing happens when the blob is empty
/// or the algorithm is neither 29697 nor 29698. For 29697 the blob is decoded with SBRSA into
/// rsaModulus and rsaExponent; for 29698 it is parsed as ASN.1 into dsaY.
/// </summary>
[SecuritySafeCritical]
protected internal void UpdatePublicKeyValues()
{
byte[] h = null; byte[] q = null;
if ((publicKeyBlob != null ? publicKeyBlob.Length : 0) > 0)
{
if (Algorithm == 29697)
{
int ar = 0; int @as = 0;
// The first call only measures: q is passed for both outputs, and the sizes come back in ar and
// @as. A zero or negative size for either value clears both arrays and returns.
SBRSA.__Global.DecodePublicKey(publicKeyBlob, ref q, ref ar, ref q, ref @as, ref h, rawPublicKey);
bool bc; if (ar <= 0) { bc = true; } else { bc = @as <= 0; }
if (bc)
{
SBUtils.__Global.SetLength(ref rsaModulus, 0); SBUtils.__Global.SetLength(ref rsaExponent, 0); return;
}
SBUtils.__Global.SetLength(ref rsaModulus, ar); SBUtils.__Global.SetLength(ref rsaExponent, @as);
// The second decode fills arrays of the measured lengths, their lengths are set again to the sizes
// it reports, and TrimKeyValues runs. A failed decode leaves both arrays empty.
if (SBRSA.__Global.DecodePublicKey(publicKeyBlob, ref rsaModulus, ref ar, ref rsaExponent, ref @as, ref h, rawPublicKey))
{
SBUtils.__Global.SetLength(ref rsaModulus, ar); SBUtils.__Global.SetLength(ref rsaExponent, @as); TrimKeyValues();}
else
{
SBUtils.__Global.SetLength(ref rsaModulus, 0); SBUtils.__Global.SetLength(ref rsaExponent, 0);}
}
else
{
if (Algorithm == 29698)
{
SBASN1Tree.TElASN1ConstrainedTag ba = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
try
{
bool bb = false;
// dsaY is accepted only when the buffer parses to exactly one field with ASN.1 tag 2 (INTEGER);
// any other shape, including a parse failure, empties dsaY.
if (ba.LoadFromBuffer(publicKeyBlob, 0, publicKeyBlob != null ? publicKeyBlob.Length : 0)) { bool du; if (ba.Count == 1) { du = ba.GetField(0).CheckType((byte)2, false); } else { du = false; } if (du)
{
dsaY = SBASN1Tree.TElASN1CustomTag.op_Implicit(ba.GetField(0)).Content; bb = true;} }
if (!bb)
{
SBUtils.__Global.SetLength(ref dsaY, 0);}
}
finally
{
// FreeAndNil goes through an object variable because it takes its argument by ref.
object bo = (object)ba; SBUtils.__Global.FreeAndNil(ref bo); ba = (SBASN1Tree.TElASN1ConstrainedTag)bo;}
}
}
}
}
/// <summary>
/// Passes each of the six RSA and DSA value arrays through CQ and stores the results back;
/// UpdatePublicKeyValues calls it after a successful RSA decode.
/// </summary>
[SecuritySafeCritical]
protected internal void TrimKeyValues()
{
rsaModulus = SBCryptoProvWin32.__Global.CQ(rsaModulus);
rsaExponent = SBCryptoProvWin32.__Global.CQ(rsaExponent);
dsaP = SBCryptoProvWin32.__Global.CQ(dsaP);
dsaQ = SBCryptoProvWin32.__Global.CQ(dsaQ);
dsaG = SBCryptoProvWin32.__Global.CQ(dsaG);
dsaY = SBCryptoProvWin32.__Global.CQ(dsaY);
}
/// <summary>
/// Turns symmetricValue into a CryptoAPI key handle inside the caller's context prov, and does
/// nothing unless algInfo.Q is a symmetric algorithm. The key is imported from a 12-byte header
/// plus the key bytes, then the IV and cipher-mode parameters are set. Afterwards provHandle points
/// at prov but ownsProvHandle is false, so Reset and the imports will not release a context this
/// key does not own.
/// </summary>
[SecuritySafeCritical]
protected internal void ImportSymmetricKey(dia algInfo, int mode, nint prov)
{
byte[] blob = null; byte[] paramBuf = null;
if (SBConstants.__Global.IsSymmetricKeyAlgorithm(algInfo.Q))
{
// The old handle is destroyed first and keyHandle zeroed, so a failed import below leaves no
// handle rather than a stale one.
if (keyHandle != (nint)0) SBWinCrypt.__Global.CryptDestroyKey(keyHandle); keyHandle = (nint)0;
int valueLen = symmetricValue != null ? symmetricValue.Length : 0;
SBUtils.__Global.SetLength(ref blob, 12 + valueLen);
// Header layout: bytes 0 to 3 are 8, 2, 0, 0; bytes 4 to 7 hold algInfo.S little-endian; bytes 8
// to 11 hold the key length little-endian; the key follows. For a 16-byte value the blob is 28
// bytes long and bytes 8 to 11 read 16, 0, 0, 0.
blob[0] = 8; blob[1] = 2; blob[2] = 0; blob[3] = 0; blob[4] = (byte)(algInfo.S & 255); blob[5] = (byte)(algInfo.S >> 8 & 255); blob[6] = (byte)(algInfo.S >> 16 & 255); blob[7] = (byte)(algInfo.S >> 24 & 255); blob[8] = (byte)(valueLen & 255); blob[9] = (byte)(valueLen >> 8 & 255); blob[10] = (byte)(valueLen >> 16 & 255); blob[11] = (byte)(valueLen >> 24 & 255); SBBufferUtils.__Global.SBMove(symmetricValue, 0, blob, 12, valueLen);
nint newKey = (nint)0; GCHandle handle = GCHandle.Alloc(blob, GCHandleType.Pinned);
int error;
try
{
if (SBWinCrypt.__Global.CryptImportKey(prov, Marshal.UnsafeAddrOfPinnedArrayElement(blob, 0), (uint)(blob != null ? blob.Length : 0), 0, (uint)0, ref newKey) == (uint)0)
{
// The Win32 error code is read right after the failed call and carried in the exception.
error = Marshal.GetLastWin32Error(); throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88265, error, "Win32 error: {0}", error);
}
}
finally
{
handle.Free();}
// The IV is applied only for modes other than 5 and 1, and only when initVector is non-empty.
// Example: mode 0 with an 8-byte IV sets the IV, then the mode value ModeToCryptMode(0) = 1.
bool setIV; if (mode != 5 && mode != 1) { setIV = (initVector != null ? initVector.Length : 0) > 0; } else { setIV = false; }
uint cryptMode;
if (setIV)
{
handle = GCHandle.Alloc(initVector, GCHandleType.Pinned);
try
{
SBWinCrypt.__Global.CryptSetKeyParam(newKey, SBCryptoProvWin32.__Global.a, Marshal.UnsafeAddrOfPinnedArrayElement(initVector, 0), (uint)0);
}
finally
{
handle.Free();}
cryptMode = ModeToCryptMode(mode);
SBUtils.__Global.SetLength(ref paramBuf, 4);
paramBuf[0] = (byte)(cryptMode & 255); paramBuf[1] = (byte)(cryptMode >> 8 & 255); paramBuf[2] = (byte)(cryptMode >> 16 & 255); paramBuf[3] = (byte)(cryptMode >> 24 & 255);
handle = GCHandle.Alloc(paramBuf, GCHandleType.Pinned);
try
{
SBWinCrypt.__Global.CryptSetKeyParam(newKey, SBCryptoProvWin32.__Global.L, Marshal.UnsafeAddrOfPinnedArrayElement(paramBuf, 0), (uint)0);
}
finally
{
handle.Free();}
}
else
{
// Without an IV the mode parameter is always 2, whatever mode was asked for; modes 5 and 1 always
// take this branch.
cryptMode = (uint)2;
SBUtils.__Global.SetLength(ref paramBuf, 4);
paramBuf[0] = (byte)(cryptMode & 255); paramBuf[1] = (byte)(cryptMode >> 8 & 255); paramBuf[2] = (byte)(cryptMode >> 16 & 255); paramBuf[3] = (byte)(cryptMode >> 24 & 255);
handle = GCHandle.Alloc(paramBuf, GCHandleType.Pinned);
try
{
SBWinCrypt.__Global.CryptSetKeyParam(newKey, SBCryptoProvWin32.__Global.L, Marshal.UnsafeAddrOfPinnedArrayElement(paramBuf, 0), (uint)0);
}
finally
{
handle.Free();}
}
// keyHandle is assigned only after both parameters have been set on the new key.
keyHandle = newKey;
provHandle = prov;
ownsProvHandle = false;
}
}
/// <summary>
/// Opens a new key container of the given provider type as this key's provHandle, marking it
/// created and not persistent. An owned context is released first; the acquire call then overwrites
/// the handle value. Failure throws with the type and provider name.
/// </summary>
[SecuritySafeCritical]
protected internal void CreatePrivateKeyContainer(int type, string provider, string container = "", bool inMemory = false)
{
byte[] randomBytes = null;
if (provHandle != (nint)0 && ownsProvHandle)
{
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "CreatePrivateKeyContainer", "Releasing context (10)"); }
SBWinCrypt.__Global.CryptReleaseContext(provHandle, (uint)0);
}
// With no container name, a random one is built from 16 random bytes rendered by BinaryToString
// behind the prefix SBB, so repeated imports get separate containers.
if ((container != null ? container.Length : 0) == 0)
{
SBUtils.__Global.SetLength(ref randomBytes, 16);
SBRandom.__Global.SBRndGenerate(randomBytes, 0, randomBytes != null ? randomBytes.Length : 0); containerName = "SBB" + SBBufferUtils.__Global.BinaryToString(randomBytes);}
else
{
containerName = container;}
// Flags start at 8. inMemory adds 4026531840 and empties containerName, so later checks see an
// empty name and skip DestroyPrivateKeyContainer for it even though containerCreated is true.
uint flags = (uint)8; if (inMemory) { flags |= 4026531840u; containerName = ""; }
// The machine-account option adds bit 32; DestroyPrivateKeyContainer adds the same bit from the
// same option, so both calls use the same flag.
if ((FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FUseLocalMachineAccount) flags |= (uint)32;
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "CreatePrivateKeyContainer", "Acquiring context (4), provider=" + provider + ", container=" + containerName); }
string providerArg;
// An empty provider name becomes null, so CryptAcquireContext is given only the type.
if ((provider != null ? provider.Length : 0) == 0)
{
providerArg = null;}
else
{
providerArg = provider;}
if (SBWinCrypt.__Global.CryptAcquireContext(ref provHandle, containerName, providerArg, (uint)type, flags) == (uint)0) { throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88266, "Failed to acquire provider context. Provider type: {0}, name: {1}.", type, provider); }
AssignPins(provHandle); provType = type; provName = provider; containerCreated = true; persistent = false;
}
/// <summary>
/// Releases the owned, cached and extra provider contexts with CryptReleaseContext and zeroes them,
/// then, if containerName is set, handles the container. The acquire call with flag 16 runs only
/// for non-persistent containers. Either way containerName and provName are emptied and
/// containerCreated is cleared.
/// </summary>
[SecuritySafeCritical]
protected internal void DestroyPrivateKeyContainer()
{
nint prov = default(nint);
if (provHandle != (nint)0 && ownsProvHandle)
{
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "DestroyPrivateKeyContainer", "Releasing context (11)"); }
SBWinCrypt.__Global.CryptReleaseContext(provHandle, (uint)0); provHandle = (nint)0;
}
if (cachedProvHandle != (nint)0)
{
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "DestroyPrivateKeyContainer", "Releasing context (12)"); }
SBWinCrypt.__Global.CryptReleaseContext(cachedProvHandle, (uint)0); cachedProvHandle = (nint)0;
}
if (extraProvHandle != (nint)0)
{
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "DestroyPrivateKeyContainer", "Releasing context (13)"); }
SBWinCrypt.__Global.CryptReleaseContext(extraProvHandle, (uint)0); extraProvHandle = (nint)0;
}
cachedKeySpec = (uint)0;
uint machineFlag;
if ((FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).UseLocalMachineAccount) { machineFlag = (uint)32; } else { machineFlag = (uint)0; }
if ((containerName != null ? containerName.Length : 0) != 0)
{
if (!persistent) SBWinCrypt.__Global.CryptAcquireContext(ref prov, containerName, provName, (uint)provType, 16u | machineFlag);
containerName = "";
provName = "";
containerCreated = false;
}
}
/// <summary>
/// Rebuilds the native DSA public key when all of dsaP, dsaQ, dsaG and dsaY are non-empty, and does
/// nothing otherwise. So the four SetKeyProp DSA calls can come in any order: the first three only
/// change fields, and the fourth triggers the import. The import drops the old key handle, owned
/// context and created container, picks a provider entry, creates a container and imports the blob
/// written by WriteMSDSSPublicKeyBlob.
/// </summary>
[SecuritySafeCritical]
protected internal void UpdateDSAPublicKey()
{
byte[] blob = null;
nint newKey = default(nint);
try
{
bool complete = (dsaP != null ? dsaP.Length : 0) > 0 && (dsaQ != null ? dsaQ.Length : 0) > 0 && (dsaG != null ? dsaG.Length : 0) > 0 && (dsaY != null ? dsaY.Length : 0) > 0;
if (complete)
{
if (keyHandle != (nint)0)
{
SBWinCrypt.__Global.CryptDestroyKey(keyHandle); keyHandle = (nint)0;}
if (provHandle != (nint)0 && ownsProvHandle)
{
SBWinCrypt.__Global.CryptReleaseContext(provHandle, (uint)0);
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "UpdateDSAPublicKey", "Releasing context (8)"); }
}
// provHandle is zeroed even when it was not owned, so a borrowed context is forgotten, not
// released.
provHandle = (nint)0;
if (containerCreated && (containerName != null ? containerName.Length : 0) > 0) DestroyPrivateKeyContainer();
bool found = false;
diz info = null;
int count = (FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).FProviderInfos.Count;
// Provider entries are scanned in order. In FIPS mode an entry is skipped unless its e is set, and
// the first entry for which r(29698, ...) returns true is used.
for (int idx = 0; idx < count; idx++)
{
info = (FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).FProviderInfos[idx] as diz;
if (!(FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FFIPSMode || info.e)
{
if (info.r(29698, 0, 0, (FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FFIPSMode))
{
found = true;
break;
}
}
}
if (!found)
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", 29697);}
int blobSize = 0;
SBUtils.__Global.SetLength(ref blob, 0);
// WriteMSDSSPublicKeyBlob runs first with an empty buffer to learn blobSize, then into a buffer of
// that size; only the second call's result is checked.
SBMSKeyBlob.__Global.WriteMSDSSPublicKeyBlob(dsaP, dsaQ, dsaG, dsaY, ref blob, 0, ref blobSize);
SBUtils.__Global.SetLength(ref blob, blobSize);
if (!SBMSKeyBlob.__Global.WriteMSDSSPublicKeyBlob(dsaP, dsaQ, dsaG, dsaY, ref blob, 0, ref blobSize))
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");}
SBUtils.__Global.SetLength(ref blob, blobSize);
string provider;
// providerNameProp overrides the entry's own provider name; containerNameProp and the in-memory
// option decide the container.
if ((providerNameProp != null ? providerNameProp.Length : 0) > 0) { provider = providerNameProp; } else { provider = info.v; }
CreatePrivateKeyContainer(info.gkg, provider, containerNameProp, (FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FStorePublicKeysInMemoryContainers);
GCHandle handle = GCHandle.Alloc(blob, GCHandleType.Pinned); uint importResult;
try
{
importResult = SBWinCrypt.__Global.CryptImportKey(provHandle, Marshal.UnsafeAddrOfPinnedArrayElement(blob, 0), (uint)(blob != null ? blob.Length : 0), 0, (uint)0, ref newKey);
}
finally
{
handle.Free();}
if (importResult == 0u) { int error = Marshal.GetLastWin32Error(); throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88265, error, "Win32 error: {0}", error); }
keyHandle = newKey;
// The new container's context belongs to this key, and the key holds no secret part, so both
// secret flags are cleared.
ownsProvHandle = true;
secretImported = false;
secretGenerated = false;
}
}
finally
{
// blob is released on every path, including the throws above.
SBUtils.__Global.ReleaseArray(ref blob);
}
}
/// <summary>
/// True only when the provider is a TElWin32CryptoProvider whose options enable key-context
/// caching; any other provider type turns caching off.
/// </summary>
[SecuritySafeCritical]
protected internal bool GetCacheKeyContexts()
{
if (FCryptoProvider is SBCryptoProvWin32.TElWin32CryptoProvider)
{
return (((FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FCacheKeyContexts);
}
else
{
return false;}
}
/// <summary>
/// May swap the chosen provider entry for the enhanced one when the key is longer than 1024 bits.
/// This applies only when the force or auto option is set, the use-enhanced option is on, and info
/// is the base provider entry of type 1; otherwise info comes back unchanged. Worked: keyBits 2048
/// with auto-select picks the enhanced entry on OS major version 6, keeps the base one on 5.2, and
/// on 5.1 switches only with "Service Pack 3".
/// </summary>
[SecuritySafeCritical]
protected internal diz SelectEnhancedProvider(diz info, int keyBits)
{
diz result = info;
if (keyBits > 1024 && ((FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FForceEnhancedCSPForLongKeys || (FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FAutoSelectEnhancedCSP)) { if ((FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FUseEnhancedCSP) { if (info.gkg == 1 && info.v == "Microsoft Base Cryptographic Provider v1.0") { bool useEnhanced = false; if ((FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FAutoSelectEnhancedCSP) { uint minor = (uint)0; bool sp3 = false;
uint major = (uint)System.Environment.OSVersion.Version.Major; minor = (uint)System.Environment.OSVersion.Version.Minor; sp3 = System.Environment.OSVersion.ServicePack.Contains("Service Pack 3"); if (major >= 6u) { useEnhanced = true; } if (major == 5u && minor == 1u) { if (sp3) { useEnhanced = true; } }}
else
{
// Force applies only when auto-select is off; with auto-select on, the OS version alone decides.
if ((FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FForceEnhancedCSPForLongKeys) { useEnhanced = true; }}
// If the list has no type-1 entry with the enhanced name, the entry passed in is returned.
if (useEnhanced) { int count = (FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).FProviderInfos.Count;
for (int idx = 0; idx < count; idx++)
{
diz candidate = (FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).FProviderInfos[idx] as diz;
if (candidate.gkg == 1 && candidate.v == "Microsoft Enhanced Cryptographic Provider v1.0")
{
result = candidate; break;}
}
}
}
}
}
return result;
}
/// <summary>
/// Runs Reset and frees domainParams at most once. released is set in the finally block, so a Reset
/// that throws is not retried by a later call or by Dispose.
/// </summary>
[SecuritySafeCritical]
protected internal void ReleaseKey()
{
if (!released)
{
try
{
Reset();
object parameters = (object)domainParams; SBUtils.__Global.FreeAndNil(ref parameters); domainParams = (SBECCommon.TElECDomainParameters)parameters;}
finally
{
released = true;}
}
}
/// <summary>
/// Pushes stored PINs to a freshly opened context: the key-exchange PIN as provider parameter 32
/// and the signature PIN as 33. The signature PIN also goes to the CNG key when cngKeyHandle is
/// set. Empty PINs are skipped.
/// </summary>
[SecuritySafeCritical]
protected internal void AssignPins(nint prov)
{
if ((keyExchangePin != null ? keyExchangePin.Length : 0) > 0) SetProvPin(prov, 32u, keyExchangePin);
if ((signaturePin != null ? signaturePin.Length : 0) > 0)
{
SetProvPin(prov, 33u, signaturePin);
if (cngKeyHandle != (nint)0) SetSmartCardPin(prov, cngKeyHandle, signaturePin);}
}
/// <summary>
/// True when both a provider handle and a CNG key are held. Reset uses it to choose the CNG release
/// over CryptReleaseContext, so it has to be checked before cngKeyHandle is freed.
/// </summary>
protected internal bool IsCngProv()
{
return (provHandle != (nint)0 && cngKeyHandle != (nint)0);
}

/// <summary>
/// Same test for the cached pair; AcquireKeyContext and Reset choose their add-ref and release
/// calls by it.
/// </summary>
protected internal bool IsCachedCngProv()
{
return (cachedProvHandle != (nint)0 && cachedCngKeyHandle != (nint)0);
}
/// <summary>
/// When CN(algorithm) holds, the key counts as public only with both point coordinates or a CNG key
/// handle; every other algorithm reports true.
/// </summary>
[SecuritySafeCritical]
        protected internal override bool GetIsPublic()
{
if (SBCryptoProvWin32.__Global.CN(algorithm)) return hasPublicPoint || cngKeyHandle != (nint)0; else return true;}
/// <summary>
/// Decides whether a private part is present. With a certificate context it calls u with true,
/// bypassing the cache fields, checks for a user key under spec 2 and then spec 1, and releases
/// everything afterwards. Without one, a key in a named container reports whether a secret was
/// imported or generated, and a bare CNG key reports its Key Usage property.
/// </summary>
[SecuritySafeCritical]
        protected internal override bool GetIsSecret()
{
nint userKey = default(nint); uint resultSize = (uint)0; byte[] usageBuf = null; nint prov, cngKey; bool result;
if (certContext != System.IntPtr.Zero)
{
prov = (nint)0; cngKey = (nint)0;
// Nothing obtained here is cached, so every call releases what it got; a successful call that
// returns a zero context counts as secret.
if (u(ref prov, ref cngKey, true))
{
if (prov != System.IntPtr.Zero)
{
if (cngKey == System.IntPtr.Zero)
{
try
{
// Spec 1 is tried only when spec 2 gives no user key; the key found is destroyed at once, since
// only its presence matters.
result = SBWinCrypt.__Global.CryptGetUserKey(prov, 2u, ref userKey) != (uint)0 || SBWinCrypt.__Global.CryptGetUserKey(prov, 1u, ref userKey) != (uint)0;
if (result) SBWinCrypt.__Global.CryptDestroyKey(userKey);
}
finally
{
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "GetIsSecret", "Releasing context (1)"); }
SBWinCrypt.__Global.CryptReleaseContext(prov, (uint)0);
}
}
else
{
// A CNG result is treated as secret without further checks, and both CNG handles are freed here.
result = true; SBWinCrypt.__Global.NCryptFreeObject(cngKey); SBCryptoProvWin32.__Global.dE().FreeCNGStorageProvider(prov);
}
}
else
{
result = true;}
}
else
{
result = false;}
}
else
{
bool hasContainer; if (keyHandle != (nint)0) { hasContainer = (containerName != null ? containerName.Length : 0) > 0; } else { hasContainer = false; }
if (hasContainer)
{
result = secretImported || secretGenerated;}
else
{
if (cngKeyHandle != (nint)0)
{
result = false;
// Key Usage is read into a 4-byte buffer and decoded little-endian.
uint keyUsage = (uint)0; SBUtils.__Global.SetLength(ref usageBuf, 4);
GCHandle handle = GCHandle.Alloc(usageBuf, GCHandleType.Pinned); nint usagePtr;
int status;
try
{
usagePtr = Marshal.UnsafeAddrOfPinnedArrayElement(usageBuf, 0); status = (int)SBWinCrypt.__Global.NCryptGetProperty(cngKeyHandle, "Key Usage", usagePtr, 4u, ref resultSize, (uint)0);
}
finally
{
handle.Free();}
keyUsage = SBBufferUtils.__Global.GetDWordFromByteArrayLE(usageBuf, 0);
if (status == 0)
{
// Either of the two low bits is enough: usage 2 or 3 gives true, usage 4 gives false, and a
// non-zero status leaves the result false.
if ((keyUsage & 2u) == 2u || (keyUsage & 1u) == 1u) { result = true; }
}
}
else
{
result = false;}
}
}
return result;
}
/// <summary>
/// True at once when private bytes are already held; otherwise it asks LoadPrivateKey in check-only
/// mode, which measures an export without storing anything.
/// </summary>
[SecuritySafeCritical]
        protected internal override bool GetIsExportable()
{
if ((privateKeyBlob != null ? privateKeyBlob.Length : 0) > 0)
{
return true;}
else
{
return LoadPrivateKey(true);}
}
/// <summary>
/// Always true, independent of the persistent field that Persistentiate sets; GetIsValid likewise
/// always reports true.
/// </summary>
[SecuritySafeCritical]
        protected internal override bool GetIsPersistent()
{
return true;
}
[SecuritySafeCritical]
        protected internal override bool GetIsValid()
{
return true;
}
[SecuritySafeCritical]
        protected internal override int GetAlgorithm()
{
return algorithm;
}
/// <summary>
/// No container object is exposed; returns null.
/// </summary>
[SecuritySafeCritical]
        protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
{
return null;}
/// <summary>
/// The mode cannot be read or set on this key type; both accessors throw with code 88066.
/// </summary>
[SecuritySafeCritical]
        protected internal override int GetMode()
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");}
[SecuritySafeCritical]
        protected internal override void SetMode(int h)
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");}
/// <summary>
/// Returns the stored array itself, not a copy.
/// </summary>
[SecuritySafeCritical]
        protected internal override byte[] GetIV()
{
return initVector;
}
/// <summary>
/// Stores a copy of the IV and, when a key handle exists and the IV has at least 8 bytes, also
/// applies it to that handle. Worked: a 4-byte IV is kept in initVector but does not reach the
/// current handle; ImportSymmetricKey applies whatever initVector holds when it builds a new
/// handle.
/// </summary>
[SecuritySafeCritical]
        protected internal override void SetIV(byte[] h)
{
if (keyHandle != (nint)0)
{
if ((h != null ? h.Length : 0) >= 8)
{
GCHandle handle = GCHandle.Alloc(h, GCHandleType.Pinned);
try
{
SBWinCrypt.__Global.CryptSetKeyParam(keyHandle, SBCryptoProvWin32.__Global.a, Marshal.UnsafeAddrOfPinnedArrayElement(h, 0), (uint)0);}
finally
{
handle.Free();}
}
}
initVector = SBBufferUtils.__Global.CloneArray(h);
}
/// <summary>
/// Returns the stored symmetric key bytes, not a copy.
/// </summary>
[SecuritySafeCritical]
        protected internal override byte[] GetValue()
{
return symmetricValue;
}
/// <summary>
/// Only the field changes; an existing keyHandle keeps the old value until ImportSymmetricKey
/// builds a new one.
/// </summary>
[SecuritySafeCritical]
        protected internal override void SetValue(byte[] h)
{
symmetricValue = SBBufferUtils.__Global.CloneArray(h);
}
/// <summary>
/// Sends the PIN to the context as a zero-terminated byte string: a 4-byte PIN becomes a 5-byte
/// buffer whose last byte is 0, and an empty PIN sends just the terminator. The call's result is
/// not checked, so a rejected PIN raises no error here.
/// </summary>
[SecurityCritical]
protected internal void SetProvPin(nint prov, uint param, byte[] pin)
{
byte[] buf = null;
int pinLen = pin != null ? pin.Length : 0;
SBUtils.__Global.SetLength(ref buf, pinLen + 1);
SBBufferUtils.__Global.SBMove(pin, 0, buf, 0, pinLen);
buf[(buf != null ? buf.Length : 0) - 1] = 0;
GCHandle handle = GCHandle.Alloc(buf, GCHandleType.Pinned);
try
{
SBWinCrypt.__Global.CryptSetProvParam(prov, param, Marshal.UnsafeAddrOfPinnedArrayElement(buf, 0), (uint)0);}
finally
{
handle.Free();}
}
/// <summary>
/// Sets the SmartCardPin property on a CNG key, but only when the key handle is non-zero, a
/// provider is attached and its options enable smart-card PINs. The PIN bytes are read as UTF-8,
/// converted with StrToWideStr and closed with two zero bytes, and the length passed counts those
/// two bytes.
/// </summary>
[SecurityCritical]
protected internal void SetSmartCardPin(nint prov, System.IntPtr cngKey, byte[] pin)
{
if (cngKey == System.IntPtr.Zero ) return;
if (FCryptoProvider != null ? !(FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FAssignSmartCardPins : true) return;
string pinText = SBStrUtils.__Global.UTF8ToStr(pin); byte[] wide = SBBufferUtils.__Global.SBConcatArrays(SBStrUtils.__Global.StrToWideStr(pinText), (byte)0, (byte)0);
GCHandle handle = GCHandle.Alloc(wide, GCHandleType.Pinned);
try
{
SBWinCrypt.__Global.NCryptSetProperty(cngKey, "SmartCardPin", Marshal.UnsafeAddrOfPinnedArrayElement(wide, 0), (uint)(wide != null ? wide.Length : 0), (uint)0);
}
finally
{
handle.Free();}
}
/// <summary>
/// On an explicit dispose, releases native state through ReleaseKey unless the key is already
/// released or disposed; base.Dispose runs in the finally block even when the release throws. A
/// call with h false releases nothing here.
/// </summary>
protected override void Dispose(bool h)
{
if (h)
{
try
{
if (!FDisposed && !released) ReleaseKey();}
finally
{
base.Dispose(h);}
}
}
/// <summary>
/// Returns null; no handle string is provided.
/// </summary>
protected internal override string GetKeyHandle()
{
string h = default;
return h;
}
/// <summary>
/// Zeroes all handles, marks the provider context as owned and creates domainParams before calling
/// Reset, which needs domainParams and sets the remaining defaults.
/// </summary>
public Win32CryptoKey(SBCryptoProv.TElCustomCryptoProvider h) : base(h)
{
certContext = (nint)0;
keyHandle = (nint)0;
provHandle = (nint)0;
ownsProvHandle = true;
containerCreated = false;
cachedProvHandle = (nint)0;
extraProvHandle = (nint)0;
cachedKeySpec = (uint)0;
cachedCngKeyHandle = (nint)0;
cngKeyHandle = (nint)0;
released = false;
domainParams = new SBECCommon.TElECDomainParameters();
Reset();
}
/// <summary>
/// Releases every native resource the key holds and returns its fields to defaults. Order matters:
/// IsCngProv and IsCachedCngProv are checked before the CNG key handles are freed, and the
/// container is handled only after the contexts are released, so DestroyPrivateKeyContainer finds
/// zeroed handles and deals only with the container name. symmetricValue, initVector and the RSA
/// and DSA value arrays keep their contents.
/// </summary>
[SecuritySafeCritical]
public override void Reset()
{
if (certContext != System.IntPtr.Zero)
{
SBWinCrypt.__Global.CertFreeCertificateContext(certContext);
certContext = (nint)0;
}
if (keyHandle != (nint)0)
{
SBWinCrypt.__Global.CryptDestroyKey(keyHandle);
keyHandle = (nint)0;
}
if (provHandle != (nint)0)
{
// A borrowed context, such as the one ImportSymmetricKey leaves, is only forgotten, not released.
if (ownsProvHandle)
{
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "Reset", "Releasing context (3)"); }
if (IsCngProv()) SBCryptoProvWin32.__Global.dE().FreeCNGStorageProvider(provHandle);
else
{
SBWinCrypt.__Global.CryptReleaseContext(provHandle, (uint)0);
}
}
provHandle = (nint)0;
}
if (cngKeyHandle != (nint)0)
{
SBWinCrypt.__Global.NCryptFreeObject(cngKeyHandle);
cngKeyHandle = (nint)0;
}
if (cachedProvHandle != (nint)0)
{
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "Reset", "Releasing context (4)"); }
if (IsCachedCngProv()) SBCryptoProvWin32.__Global.dE().FreeCNGStorageProvider(cachedProvHandle);
else
{
SBWinCrypt.__Global.CryptReleaseContext(cachedProvHandle, (uint)0);
}
cachedProvHandle = (nint)0;
}
if (cachedCngKeyHandle != (nint)0)
{
SBWinCrypt.__Global.NCryptFreeObject(cachedCngKeyHandle);
cachedCngKeyHandle = (nint)0;
}
if (extraProvHandle != (nint)0)
{
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "Reset", "Releasing context (5)"); }
SBWinCrypt.__Global.CryptReleaseContext(extraProvHandle, (uint)0);
extraProvHandle = (nint)0;
}
cachedKeySpec = (uint)0;
// containerName is still set at this point; the fields below are cleared only after the container
// has been handled.
if (containerCreated && (containerName != null ? containerName.Length : 0) > 0) DestroyPrivateKeyContainer();
containerName = "";
containerNameProp = "";
providerNameProp = "";
SBUtils.__Global.SetLength(ref privateKeyBlob, 0);
SBUtils.__Global.SetLength(ref publicKeyBlob, 0);
rawPublicKey = false;
// After Reset the algorithm reads 32767, so callers that need the id, such as Generate, save it
// first.
algorithm = 32767;
certContext = (nint)0;
keyHandle = (nint)0;
provHandle = (nint)0;
secretImported = false;
secretGenerated = false;
persistent = false;
SBUtils.__Global.SetLength(ref keyExchangePin, 0);
SBUtils.__Global.SetLength(ref signaturePin, 0);
domainParams.Reset();
hasPublicPoint = false;
hasPrivateValue = false;
SBUtils.__Global.SetLength(ref qx, 0);
SBUtils.__Global.SetLength(ref qy, 0);
SBUtils.__Global.SetLength(ref dValue, 0);
SBUtils.__Global.SetLength(ref gostParamSet, 0);
SBUtils.__Global.SetLength(ref gostDigestParamSet, 0);
SBUtils.__Global.SetLength(ref gostEncryptionParamSet, 0);
SBUtils.__Global.SetLength(ref strLabel, 0);
saltSize = 20;
}
/// <summary>
/// For a symmetric algorithm it resets the key, keeps its algorithm id and fills symmetricValue
/// with h / 8 random bytes: h = 256 gives 32 bytes, and h = 100 gives 12, the remaining bits
/// dropped. No native handle is created here. For 29697 it hands h and q to fd; any other id
/// throws.
/// </summary>
[SecuritySafeCritical]
        public override void Generate(int h, SBCryptoProv.TElCPParameters q = null, SBTypes.TSBProgressFunc ar = null, object @as = null)
{
if (SBConstants.__Global.IsSymmetricKeyAlgorithm(algorithm))
{
int savedAlgorithm = algorithm;
Reset();
algorithm = savedAlgorithm;
SBUtils.__Global.SetLength(ref symmetricValue, h >> 3);
SBRandom.__Global.SBRndGenerate(symmetricValue, 0, symmetricValue != null ? symmetricValue.Length : 0);}
else
{
if (algorithm == 29697) fd(h, q);
else
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");}
}
}
/// <summary>
/// Changing the algorithm is not supported; it always throws.
/// </summary>
[SecuritySafeCritical]
        public override void ChangeAlgorithm(int h)
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");}
/// <summary>
/// Copies ar bytes from h at offset q into publicKeyBlob, drops the current key handle, owned
/// context and created container, clears the secret flags, then rebuilds the native key. 29697 goes
/// through ImportRSAPublicKey, and when CN(algorithm) holds the bytes go to SetKeyProp as EC_Q;
/// other ids keep only the blob. UpdatePublicKeyValues then refreshes the derived values.
/// </summary>
[SecuritySafeCritical]
        public override void ImportPublic(byte[] h, int q, int ar, SBCryptoProv.TElCPParameters @as = null)
{
SBUtils.__Global.SetLength(ref publicKeyBlob, ar);
SBBufferUtils.__Global.SBMove(h, q, publicKeyBlob, 0, publicKeyBlob != null ? publicKeyBlob.Length : 0);
if (keyHandle != (nint)0) { SBWinCrypt.__Global.CryptDestroyKey(keyHandle); keyHandle = (nint)0; }
if (provHandle != (nint)0 && ownsProvHandle)
{
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "ImportPublic", "Releasing context (6)"); }
SBWinCrypt.__Global.CryptReleaseContext(provHandle, (uint)0);
}
provHandle = (nint)0;
if (containerCreated && (containerName != null ? containerName.Length : 0) > 0) DestroyPrivateKeyContainer();
secretImported = false;
secretGenerated = false;
if (algorithm == 29697) ImportRSAPublicKey(h, q, ar); else if (SBCryptoProvWin32.__Global.CN(algorithm)) SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, publicKeyBlob);
UpdatePublicKeyValues();}
/// <summary>
/// For a symmetric algorithm, InternalImportPublic decodes h into an algorithm id, key value and
/// IV, which replace this key's own, and the temporary arrays are released afterwards. Otherwise
/// the bytes are kept in privateKeyBlob, native state is dropped as in ImportPublic, and 29697 or
/// 29698 is imported into a new container. secretImported becomes true after either import and also
/// for other non-symmetric ids.
/// </summary>
[SecuritySafeCritical]
        public override void ImportSecret(byte[] h, int q, int ar, SBCryptoProv.TElCPParameters @as = null)
{
int importedAlgorithm = 0;
byte[] keyValue = null;
byte[] keyIV = null;
try
{
if (SBConstants.__Global.IsSymmetricKeyAlgorithm(algorithm))
{
InternalImportPublic(h, q, ar, ref importedAlgorithm, ref keyValue, ref keyIV);
algorithm = importedAlgorithm; SetValue(keyValue); SetIV(keyIV);}
else
{
SBUtils.__Global.SetLength(ref privateKeyBlob, ar);
SBBufferUtils.__Global.SBMove(h, q, privateKeyBlob, 0, privateKeyBlob != null ? privateKeyBlob.Length : 0);
if (keyHandle != (nint)0) { SBWinCrypt.__Global.CryptDestroyKey(keyHandle); keyHandle = (nint)0; }
if (provHandle != (nint)0 && ownsProvHandle)
{
if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) { SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "ImportSecret", "Releasing context (7)"); }
SBWinCrypt.__Global.CryptReleaseContext(provHandle, (uint)0);
}
provHandle = (nint)0;
if (containerCreated && (containerName != null ? containerName.Length : 0) > 0) DestroyPrivateKeyContainer();
if (algorithm == 29697) ImportRSAPrivateKey(h, q, ar, false, false, false); else if (algorithm == 29698) ImportDSAPrivateKey(h, q, ar);
secretImported = true;
}
}
finally
{
SBUtils.__Global.ReleaseArrays(ref keyValue, ref keyIV);}
}
/// <summary>
/// A symmetric algorithm is encoded by InternalExportPublic. Otherwise the size-query convention
/// applies: ar 0 or a null h only reports the length of publicKeyBlob, a large enough ar copies the
/// blob to h at q and sets ar to the bytes written, and a smaller ar throws. Worked: a 140-byte
/// blob with ar 200 writes 140 bytes and sets ar to 140; with ar 100 it throws.
/// </summary>
[SecuritySafeCritical]
        public override void ExportPublic(ref byte[] h, int q, ref int ar, SBCryptoProv.TElCPParameters @as = null)
{
if (SBConstants.__Global.IsSymmetricKeyAlgorithm(algorithm))
InternalExportPublic(algorithm, symmetricValue, initVector, ref h, q, ref ar);
else
{
if (ar == 0 || h == null)
{
ar = publicKeyBlob != null ? publicKeyBlob.Length : 0;}
else
{
if (ar >= (publicKeyBlob != null ? publicKeyBlob.Length : 0))
{
ar = publicKeyBlob != null ? publicKeyBlob.Length : 0;
SBBufferUtils.__Global.SBMove(publicKeyBlob, 0, h, q, ar);}
else
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88080, "Buffer too small");}
}
}
}
/// <summary>
/// Uses the same size convention over privateKeyBlob, loading it first through LoadPrivateKey when
/// it is empty. A key that is not exportable sets ar to 0 and writes nothing instead of throwing.
/// </summary>
[SecuritySafeCritical]
        public override void ExportSecret(ref byte[] h, int q, ref int ar, SBCryptoProv.TElCPParameters @as = null)
{
if (IsExportable)
{
if ((privateKeyBlob != null ? privateKeyBlob.Length : 0) == 0) LoadPrivateKey(false);
if (ar == 0 || h == null)
{
ar = privateKeyBlob != null ? privateKeyBlob.Length : 0;}
else
{
if (ar >= (privateKeyBlob != null ? privateKeyBlob.Length : 0))
{
ar = privateKeyBlob != null ? privateKeyBlob.Length : 0;
SBBufferUtils.__Global.SBMove(privateKeyBlob, 0, h, q, ar);}
else
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88080, "Buffer too small");}
}}
else
{
ar = 0;}
}
/// <summary>
/// Imports an RSA private key from count bytes of buffer at start into a CryptoAPI container. The
/// key is decoded twice with SBRSA, first for sizes and then for values, so the modulus bit count
/// is known. Unless useExistingContainer is set, a provider entry is picked (the enhanced one for
/// long keys) and a new container with a random name is created. Otherwise the current provHandle
/// is used and its ownership left unchanged.
/// </summary>
[SecuritySafeCritical]
public void ImportRSAPrivateKey(byte[] buffer, int start, int count, bool useExistingContainer = false, bool userProtected = false, bool exportable = false)
{
byte[] modulus = null; byte[] exponent = null; byte[] privateExponent = null; byte[] prime1 = null; byte[] prime2 = null; byte[] exponent1 = null; byte[] exponent2 = null; byte[] coefficient = null; int exponentSize = 0; int privateExponentSize = 0; int prime1Size = 0; int prime2Size = 0; int exponent1Size = 0; int exponent2Size = 0; int coefficientSize = 0; byte[] blob = null; nint newKey = default(nint);
try
{
int modulusSize = 0;
SBRSA.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(buffer, start, count), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref privateExponent, ref privateExponentSize, ref prime1, ref prime1Size, ref prime2, ref prime2Size, ref exponent1, ref exponent1Size, ref exponent2, ref exponent2Size, ref coefficient, ref coefficientSize);
SBUtils.__Global.SetLength(ref modulus, modulusSize);
SBUtils.__Global.SetLength(ref exponent, exponentSize);
SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
SBUtils.__Global.SetLength(ref prime1, prime1Size);
SBUtils.__Global.SetLength(ref prime2, prime2Size);
SBUtils.__Global.SetLength(ref exponent1, exponent1Size);
SBUtils.__Global.SetLength(ref exponent2, exponent2Size);
SBUtils.__Global.SetLength(ref coefficient, coefficientSize);
if (!SBRSA.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(buffer, start, count), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref privateExponent, ref privateExponentSize, ref prime1, ref prime1Size, ref prime2, ref prime2Size, ref exponent1, ref exponent1Size, ref exponent2, ref exponent2Size, ref coefficient, ref coefficientSize))
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");}
SBUtils.__Global.SetLength(ref modulus, modulusSize);
SBUtils.__Global.SetLength(ref exponent, exponentSize);
// keyBits, counted over the modulus bytes, is the value SelectEnhancedProvider compares with 1024.
int keyBits = SBBufferUtils.__Global.BufferBitCount(modulus, 0, modulus != null ? modulus.Length : 0);
bool found; diz info;
if (!useExistingContainer)
{
found = false; info = null;
int infoCount = (FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).FProviderInfos.Count;
for (int idx = 0; idx < infoCount; idx++)
{
info = (FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).FProviderInfos[idx] as diz;
if (!(FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FFIPSMode || info.e)
{
if (info.r(29697, 0, 0, (FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FFIPSMode))
{
found = true;
break;}
}
}
if (!found)
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", 29697);}
info = SelectEnhancedProvider(info, keyBits); CreatePrivateKeyContainer(info.gkg, info.v, "", false);
}
int blobSize = 0;
SBUtils.__Global.SetLength(ref blob, 0);
// The blob writer also runs twice, once with an empty output for blobSize and once for real; only
// the second result is checked, and a failure throws the invalid-format error.
SBMSKeyBlob.__Global.WriteMSKeyBlob(SBBufferUtils.__Global.CloneArray(buffer, start, count), ref blob, ref blobSize, 1);
SBUtils.__Global.SetLength(ref blob, blobSize);
if (!SBMSKeyBlob.__Global.WriteMSKeyBlob(SBBufferUtils.__Global.CloneArray(buffer, start, count), ref blob, ref blobSize, 1))
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");}
SBUtils.__Global.SetLength(ref blob, blobSize);
// exportable sets bit 1 and userProtected bit 2, so both together give 3; ImportSecret passes
// false for both, giving 0.
uint flags = (uint)0;
if (exportable) flags |= 1u;
if (userProtected) flags |= 2u;
GCHandle handle = GCHandle.Alloc(blob, GCHandleType.Pinned); uint importResult;
try
{
importResult = SBWinCrypt.__Global.CryptImportKey(provHandle, Marshal.UnsafeAddrOfPinnedArrayElement(blob, 0), (uint)(blob != null ? blob.Length : 0), 0, flags, ref newKey);
}
finally
{
handle.Free();}
if (importResult == (uint)0)
{
int error = Marshal.GetLastWin32Error();
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88265, error, "Win32 error: {0}", error);
}
// Only the modulus and exponent are kept on the object; the finally block releases every decoded
// array, private parts included, on every path.
keyHandle = newKey;
if (!useExistingContainer) ownsProvHandle = true;
rsaModulus = SBBufferUtils.__Global.CloneArray(modulus);
rsaExponent = SBBufferUtils.__Global.CloneArray(exponent);
}
finally
{
SBUtils.__Global.ReleaseArrays(ref blob, ref modulus, ref exponent, ref privateExponent, ref prime1, ref prime2, ref exponent1, ref exponent2, ref coefficient);}
}
/// <summary>
/// Uses the same two-pass decode and two-pass blob writing as the RSA import. It always creates a
/// new container from the first entry that supports 29698 and keeps P, Q, G and Y; the private
/// value x is released with the other temporaries.
/// </summary>
[SecuritySafeCritical]
public void ImportDSAPrivateKey(byte[] buffer, int start, int count)
{
byte[] p = null; byte[] q = null; byte[] g = null; byte[] y = null; byte[] x = null; int qSize = 0; int gSize = 0; int ySize = 0; int xSize = 0; byte[] blob = null; nint newKey = default(nint);
try
{
int pSize = 0;
SBDSA.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(buffer, start, count), p, ref pSize, ref q, ref qSize, ref g, ref gSize, ref y, ref ySize, ref x, ref xSize);
SBUtils.__Global.SetLength(ref p, pSize);
SBUtils.__Global.SetLength(ref q, qSize);
SBUtils.__Global.SetLength(ref g, gSize);
SBUtils.__Global.SetLength(ref y, ySize);
SBUtils.__Global.SetLength(ref x, xSize);
if (!SBDSA.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(buffer, start, count), p, ref pSize, ref q, ref qSize, ref g, ref gSize, ref y, ref ySize, ref x, ref xSize))
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
}

SBUtils.__Global.SetLength(ref p, pSize);
SBUtils.__Global.SetLength(ref q, qSize);
SBUtils.__Global.SetLength(ref g, gSize);
SBUtils.__Global.SetLength(ref y, ySize);
SBUtils.__Global.SetLength(ref x, xSize);
bool found = false;
diz info = null;
int infoCount = (FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).FProviderInfos.Count;
for (int idx = 0; idx < infoCount; idx++)
{
info = (FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).FProviderInfos[idx] as diz;
if (!(FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FFIPSMode || info.e)
{
if (info.r(29698, 0, 0, (FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FFIPSMode))
{
found = true;
break;}
}
}
if (!found)
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", 29698);}
CreatePrivateKeyContainer(info.gkg, info.v, "", false);
int blobSize = 0;
SBUtils.__Global.SetLength(ref blob, 0);
SBMSKeyBlob.__Global.WriteMSKeyBlob(SBBufferUtils.__Global.CloneArray(buffer, start, count), ref blob, ref blobSize, 2);
SBUtils.__Global.SetLength(ref blob, blobSize);
if (!SBMSKeyBlob.__Global.WriteMSKeyBlob(SBBufferUtils.__Global.CloneArray(buffer, start, count), ref blob, ref blobSize, 2))
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");}
SBUtils.__Global.SetLength(ref blob, blobSize);
GCHandle handle = GCHandle.Alloc(blob, GCHandleType.Pinned); uint importResult;
try
{
importResult = SBWinCrypt.__Global.CryptImportKey(provHandle, Marshal.UnsafeAddrOfPinnedArrayElement(blob, 0), (uint)(blob != null ? blob.Length : 0), 0, (uint)0, ref newKey);
}
finally
{
handle.Free();}
if (importResult == (uint)0)
{
int error = Marshal.GetLastWin32Error();
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88265, error, "Win32 error: {0}", error);
}
keyHandle = newKey;
ownsProvHandle = true;
dsaP = SBBufferUtils.__Global.CloneArray(p);
dsaQ = SBBufferUtils.__Global.CloneArray(q);
dsaG = SBBufferUtils.__Global.CloneArray(g);
dsaY = SBBufferUtils.__Global.CloneArray(y);
}
finally
{
SBUtils.__Global.ReleaseArrays(ref blob, ref p, ref q, ref g, ref y, ref x);}
}
/// <summary>
/// Imports an RSA public key into a new container. The provider name comes from providerNameProp or
/// the chosen entry, and the container name and in-memory choice follow the same rules as
/// UpdateDSAPublicKey.
/// </summary>
[SecuritySafeCritical]
public void ImportRSAPublicKey(byte[] buffer, int start, int count)
{
byte[] modulus = null; byte[] exponent = null; byte[] blob = null; nint newKey = default(nint); byte[] unused = null; byte[] encoded = null;
try
{
int modulusSize = 0; int exponentSize = 0;
// The input is first decoded with the last flag true. If that fails, it is decoded with false and
// re-encoded with true, so encoded always holds the flag-true form; input that decodes neither way
// throws the invalid-format error.
SBRSA.__Global.DecodePublicKey(SBBufferUtils.__Global.CloneArray(buffer, start, count), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref unused, true);
SBUtils.__Global.SetLength(ref modulus, modulusSize);
SBUtils.__Global.SetLength(ref exponent, exponentSize);
int size;
if (!SBRSA.__Global.DecodePublicKey(SBBufferUtils.__Global.CloneArray(buffer, start, count), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref unused, true))
{
modulusSize = 0; exponentSize = 0;
SBRSA.__Global.DecodePublicKey(SBBufferUtils.__Global.CloneArray(buffer, start, count), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref unused, false);
SBUtils.__Global.SetLength(ref modulus, modulusSize);
SBUtils.__Global.SetLength(ref exponent, exponentSize);
if (!SBRSA.__Global.DecodePublicKey(SBBufferUtils.__Global.CloneArray(buffer, start, count), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref unused, false))
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");}
SBUtils.__Global.SetLength(ref modulus, modulusSize);
SBUtils.__Global.SetLength(ref exponent, exponentSize);
size = 0;
SBRSA.__Global.EncodePublicKey(modulus, exponent, SBUtils.__Global.EmptyArray(), ref encoded, ref size, true);
SBUtils.__Global.SetLength(ref encoded, size); SBRSA.__Global.EncodePublicKey(modulus, exponent, SBUtils.__Global.EmptyArray(), ref encoded, ref size, true); SBUtils.__Global.SetLength(ref encoded, size);
}
else
{
// Input that already decodes with the flag true is used as given.
encoded = SBBufferUtils.__Global.CloneArrayPtr(buffer, start, count);}
SBUtils.__Global.SetLength(ref modulus, modulusSize);
SBUtils.__Global.SetLength(ref exponent, exponentSize);
int keyBits = SBBufferUtils.__Global.BufferBitCount(modulus, 0, modulus != null ? modulus.Length : 0);
bool found = false; diz info = null;
int infoCount = (FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).FProviderInfos.Count;
for (int idx = 0; idx < infoCount; idx++)
{
info = (FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).FProviderInfos[idx] as diz;
if (!(FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FFIPSMode || info.e)
{
if (info.r(29697, 0, 0, (FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FFIPSMode))
{
found = true;
break;}
}
}
if (!found)
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", 29697);}
info = SelectEnhancedProvider(info, keyBits);
size = 0;
SBUtils.__Global.SetLength(ref blob, 0);
// Blob writing follows the same measure-then-write pattern, and the final length is the size the
// second call reports.
SBMSKeyBlob.__Global.WriteMSPublicKeyBlob(encoded, 0, encoded != null ? encoded.Length : 0, ref blob, 0, ref size, 1);
SBUtils.__Global.SetLength(ref blob, size);
if (!SBMSKeyBlob.__Global.WriteMSPublicKeyBlob(encoded, 0, encoded != null ? encoded.Length : 0, ref blob, 0, ref size, 1))
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");}
SBUtils.__Global.SetLength(ref blob, size);
string provider;
if ((providerNameProp != null ? providerNameProp.Length : 0) > 0) { provider = providerNameProp; } else { provider = info.v; }
CreatePrivateKeyContainer(info.gkg, provider, containerNameProp, (FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FStorePublicKeysInMemoryContainers);
GCHandle handle = GCHandle.Alloc(blob, GCHandleType.Pinned); uint importResult;
try
{
importResult = SBWinCrypt.__Global.CryptImportKey(provHandle, Marshal.UnsafeAddrOfPinnedArrayElement(blob, 0), (uint)(blob != null ? blob.Length : 0), 0, (uint)0, ref newKey);
}
finally
{
handle.Free();}
if (importResult == (uint)0)
{
int error = Marshal.GetLastWin32Error();
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88265, error, "Win32 error: {0}", error);}
keyHandle = newKey;
ownsProvHandle = true;
rsaModulus = SBBufferUtils.__Global.CloneArray(modulus);
rsaExponent = SBBufferUtils.__Global.CloneArray(exponent);
}
finally
{
SBUtils.__Global.ReleaseArrays(ref blob, ref modulus, ref exponent);}
}
/// <summary>
/// Builds a new key through the provider's CreateKey and copies values and handles into it;
/// CreateKey has to return a Win32CryptoKey, since the copy is used through a cast. Native handles
/// are shared by reference counting or duplication rather than reopened. containerCreated is false
/// on the copy, so only the original destroys a container it made.
/// </summary>
[SecuritySafeCritical]
public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters h = null)
{
nint duplicatedKey = default(nint);
SBCryptoProv.TElCustomCryptoKey result = CryptoProvider.CreateKey(algorithm, 0, h);
Win32CryptoKey copy = result as Win32CryptoKey; copy.privateKeyBlob = SBBufferUtils.__Global.CloneArray(privateKeyBlob);
copy.publicKeyBlob = SBBufferUtils.__Global.CloneArray(publicKeyBlob);
copy.rawPublicKey = rawPublicKey;
copy.rsaModulus = SBBufferUtils.__Global.CloneArray(rsaModulus);
copy.rsaExponent = SBBufferUtils.__Global.CloneArray(rsaExponent);
copy.dsaP = SBBufferUtils.__Global.CloneArray(dsaP);
copy.dsaQ = SBBufferUtils.__Global.CloneArray(dsaQ);
copy.dsaG = SBBufferUtils.__Global.CloneArray(dsaG);
copy.dsaY = SBBufferUtils.__Global.CloneArray(dsaY);
copy.gostParamSet = SBBufferUtils.__Global.CloneArray(gostParamSet);
copy.gostDigestParamSet = SBBufferUtils.__Global.CloneArray(gostDigestParamSet);
copy.gostEncryptionParamSet = SBBufferUtils.__Global.CloneArray(gostEncryptionParamSet); if (SBCryptoProvWin32.__Global.CN(algorithm))
{
// EC fields are copied only when CN(algorithm) holds. Full curve parameters are copied only for a
// custom curve, meaning Curve 25088 with no OID; FieldType 24577 takes P, and any other field type
// takes M and K1 to K3.
if ((domainParams.CurveOID != null ? domainParams.CurveOID.Length : 0) > 0) { copy.domainParams.CurveOID = SBBufferUtils.__Global.CloneArray(domainParams.CurveOID); }
bool customCurve; if (domainParams.Curve == 25088) { customCurve = (domainParams.CurveOID != null ? domainParams.CurveOID.Length : 0) == 0; } else { customCurve = false; }
if (customCurve)
{
copy.domainParams.Field = domainParams.Field;
copy.domainParams.FieldType = domainParams.FieldType;
if (domainParams.FieldType == 24577) copy.domainParams.P = SBBufferUtils.__Global.CloneArray(domainParams.P);
else
{
copy.domainParams.M = domainParams.M;
copy.domainParams.K1 = domainParams.K1;
copy.domainParams.K2 = domainParams.K2;
copy.domainParams.K3 = domainParams.K3;}
copy.domainParams.A = SBBufferUtils.__Global.CloneArray(domainParams.A);
copy.domainParams.B = SBBufferUtils.__Global.CloneArray(domainParams.B);
copy.domainParams.N = SBBufferUtils.__Global.CloneArray(domainParams.N);
copy.domainParams.X = SBBufferUtils.__Global.CloneArray(domainParams.X);
copy.domainParams.Y = SBBufferUtils.__Global.CloneArray(domainParams.Y);
copy.domainParams.H = domainParams.H;
copy.domainParams.Seed = SBBufferUtils.__Global.CloneArray(domainParams.Seed);
}
copy.hasPublicPoint = hasPublicPoint;
copy.hasPrivateValue = hasPrivateValue;
copy.qx = SBBufferUtils.__Global.CloneArray(qx);
copy.qy = SBBufferUtils.__Global.CloneArray(qy);
copy.qPoint = SBBufferUtils.__Global.CloneArray(qPoint);
copy.dValue = SBBufferUtils.__Global.CloneArray(dValue);
copy.compressPoints = compressPoints;
copy.hybridPoints = hybridPoints;
copy.ecFlag = ecFlag;
}
if (certContext != System.IntPtr.Zero )
{
// The copy gets its own duplicated certificate context through SetKeyProp and frees it in its own
// Reset.
nint duplicatedContext = SBWinCrypt.__Global.CertDuplicateCertificateContext(certContext);
result.SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_WIN32_CERTCONTEXT, SBCryptoProvUtils.__Global.GetBufferFromPointer(duplicatedContext));
}
if (keyHandle != (nint)0)
{
// The key handle is duplicated, so each key destroys its own.
SBWinCrypt.__Global.CryptDuplicateKey(keyHandle, (nint)0, 0, ref duplicatedKey);
copy.keyHandle = duplicatedKey;
}
if (provHandle != (nint)0)
{
// A borrowed context is shared with ownsProvHandle false, so neither key releases it. An owned one
// gets an extra reference, and for a CNG provider the copy's CNG key handle is replaced by the
// result of Cy, with zero raising an error.
copy.provHandle = provHandle;
copy.ownsProvHandle = ownsProvHandle;
copy.cngKeyHandle = cngKeyHandle;
if (ownsProvHandle) { if (IsCngProv()) { SBCryptoProvWin32.__Global.dE().CNGStorageProviderAddRef(provHandle); copy.cngKeyHandle = SBCryptoProvWin32.__Global.Cy(cngKeyHandle);
if (copy.cngKeyHandle == System.IntPtr.Zero) { throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88093, "Failed to clone CNG key handle"); } }
else { SBWinCrypt.__Global.CryptContextAddRef(provHandle, (nint)0, 0); } }
}
// Cached and extra contexts each gain a reference for the copy, matching the release each key's
// Reset performs.
if (cachedProvHandle != (nint)0)
{
if (IsCachedCngProv())
{
copy.cachedProvHandle = cachedProvHandle;
SBCryptoProvWin32.__Global.dE().CNGStorageProviderAddRef(cachedProvHandle);
}
else
{
copy.cachedProvHandle = cachedProvHandle;
SBWinCrypt.__Global.CryptContextAddRef(cachedProvHandle, (nint)0, (uint)0);
}
copy.cachedKeySpec = cachedKeySpec;
}
if (extraProvHandle != (nint)0)
{
copy.extraProvHandle = extraProvHandle;
SBWinCrypt.__Global.CryptContextAddRef(extraProvHandle, (nint)0, (uint)0);}
if (cachedCngKeyHandle != (nint)0)
{
copy.cachedCngKeyHandle = SBCryptoProvWin32.__Global.Cy(cachedCngKeyHandle);
if (copy.cachedCngKeyHandle == System.IntPtr.Zero) { throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88093, "Failed to clone CNG key handle"); }
}
copy.symmetricValue = SBBufferUtils.__Global.CloneArray(symmetricValue);
copy.initVector = SBBufferUtils.__Global.CloneArray(initVector);
copy.provType = provType;
copy.provName = provName;
copy.containerName = containerName;
copy.containerNameProp = containerNameProp;
copy.providerNameProp = providerNameProp;
// The copy never destroys the container; that stays with the original.
copy.containerCreated = false;
copy.secretImported = secretImported;
copy.secretGenerated = secretGenerated;
copy.persistent = persistent;
copy.keyExchangePin = SBBufferUtils.__Global.CloneArray(keyExchangePin);
copy.signaturePin = SBBufferUtils.__Global.CloneArray(signaturePin);
copy.strLabel = SBBufferUtils.__Global.CloneArray(strLabel);
copy.saltSize = saltSize;
return result;
}
/// <summary>
/// Returns a full copy, private material included.
/// </summary>
[SecuritySafeCritical]
        public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters h = null)
{
return Clone(h);
}
/// <summary>
/// Clears everything through Reset, not only the public parts.
/// </summary>
[SecuritySafeCritical]
        public override void ClearPublic()
{
Reset();
}
/// <summary>
/// Destroys the key handle and empties privateKeyBlob, but keeps the provider context, the
/// container and the public values.
/// </summary>
[SecuritySafeCritical]
        public override void ClearSecret()
{
if (keyHandle != (nint)0)
{
SBWinCrypt.__Global.CryptDestroyKey(keyHandle);
keyHandle = (nint)0;
}
SBUtils.__Global.SetLength(ref privateKeyBlob, 0);
}
/// <summary>
/// Dispatches on the property id by content comparison, and ignores unknown ids without error.
/// Several properties have effects beyond their field: a PIN change is pushed to every open
/// context, each DSA value triggers UpdateDSAPublicKey, and EC_Q fills the point coordinates.
/// </summary>
[SecuritySafeCritical]
        public override void SetKeyProp(byte[] h, byte[] q)
{
byte[] pointX = null;
byte[] pointY = null;
if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CERTCONTEXT))
{
// The pointer is taken as is; Reset frees it, so the caller hands over its reference.
certContext = SBCryptoProvUtils.__Global.GetPointerFromBuffer(q);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY))
{
rawPublicKey = SBCryptoProvUtils.__Global.GetBoolFromBuffer(q, false);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CONTAINERNAME))
{
containerNameProp = SBStrUtils.__Global.UTF8ToStr(q);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_WIN32_PROVIDERNAME))
{
providerNameProp = SBStrUtils.__Global.UTF8ToStr(q);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_WIN32_KEYEXCHANGEPIN))
{
// A PIN equal to the stored one changes nothing; a new one is stored and sent to each open
// context.
if (!SBBufferUtils.__Global.CompareContent(keyExchangePin, q))
{
keyExchangePin = SBBufferUtils.__Global.CloneArray(q);
if (provHandle != (nint)0) SetProvPin(provHandle, 32u, q);
if (cachedProvHandle != (nint)0) SetProvPin(cachedProvHandle, 32u, q);
if (extraProvHandle != (nint)0) SetProvPin(extraProvHandle, 32u, q);
}
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_WIN32_SIGNATUREPIN))
{
if (!SBBufferUtils.__Global.CompareContent(signaturePin, q))
{
signaturePin = SBBufferUtils.__Global.CloneArray(q);
if (provHandle != (nint)0)
{
SetProvPin(provHandle, 33u, q);
// The signature PIN also reaches the CNG key paired with the context, when there is one.
if (cngKeyHandle != (nint)0) SetSmartCardPin(provHandle, cngKeyHandle, q);
}
if (cachedProvHandle != (nint)0)
{
SetProvPin(cachedProvHandle, 33u, q);
if (cachedCngKeyHandle != (nint)0) SetSmartCardPin(cachedProvHandle, cachedCngKeyHandle, q);
}
if (extraProvHandle != (nint)0) SetProvPin(extraProvHandle, 33u, q);
}
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CNG_KEY_HANDLE))
{
cngKeyHandle = SBCryptoProvUtils.__Global.GetPointerFromBuffer(q);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CNG_PROV_HANDLE))
{
// The CNG provider handle is read as a big-endian 8-byte integer from the start of q, unlike the
// pointer decoding used for the CNG key handle.
provHandle = (nint)SBBufferUtils.__Global.GetInt64FromByteArrayBE(q, 0);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_DSA_P))
{
dsaP = SBCryptoProvWin32.__Global.CQ(SBBufferUtils.__Global.CloneArray(q));
UpdateDSAPublicKey();
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_DSA_Q))
{
dsaQ = SBCryptoProvWin32.__Global.CQ(SBBufferUtils.__Global.CloneArray(q));
UpdateDSAPublicKey();
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_DSA_G))
{
dsaG = SBCryptoProvWin32.__Global.CQ(SBBufferUtils.__Global.CloneArray(q));
UpdateDSAPublicKey();
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_DSA_Y))
{
dsaY = SBCryptoProvWin32.__Global.CQ(SBBufferUtils.__Global.CloneArray(q));
UpdateDSAPublicKey();
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
{
domainParams.CurveOID = q;
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
{
domainParams.Curve = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(q, 0);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
{
// Only the custom-field OID is accepted here and mapped to 24832; any other value throws.
if (SBBufferUtils.__Global.CompareContent(q, SBConstants.__Global.SB_OID_FLD_CUSTOM))
{
domainParams.Field = 24832;}
else
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88069, "Unknown elliptic curve field");}
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
{
domainParams.Field = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(q, 0);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE))
{
// FP maps to 24577 and F2M to 24578; anything else throws.
if (SBBufferUtils.__Global.CompareContent(q, SBConstants.__Global.SB_OID_FLD_TYPE_FP))
{
domainParams.FieldType = 24577;}
else if (SBBufferUtils.__Global.CompareContent(q, SBConstants.__Global.SB_OID_FLD_TYPE_F2M))
{
domainParams.FieldType = 24578;}
else
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88069, "Unknown elliptic curve field");}
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT))
{
domainParams.FieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(q, 0);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_P))
{
domainParams.P = SBBufferUtils.__Global.CloneArray(q);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_M))
{
domainParams.M = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(q, 0);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_K1))
{
domainParams.K1 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(q, 0);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_K2))
{
domainParams.K2 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(q, 0);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_K3))
{
domainParams.K3 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(q, 0);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_A))
{
domainParams.A = SBBufferUtils.__Global.CloneArray(q);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_B))
{
domainParams.B = SBBufferUtils.__Global.CloneArray(q);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_N))
{
domainParams.N = SBBufferUtils.__Global.CloneArray(q);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_H))
{
domainParams.H = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(q, 0);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_X))
{
domainParams.X = SBBufferUtils.__Global.CloneArray(q);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
{
domainParams.Y = SBBufferUtils.__Global.CloneArray(q);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_SEED))
{
domainParams.Seed = SBBufferUtils.__Global.CloneArray(q);
}
else
{
int xSize; int ySize;
if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_BP))
{
xSize = 0; ySize = 0;
// BufferToPoint runs twice: first to measure the coordinate sizes, then to fill arrays of those
// sizes; a zero size from the first pass throws.
SBECCommon.__Global.BufferToPoint(q, domainParams, ref pointX, ref xSize, ref pointY, ref ySize);
if (xSize == 0 || ySize == 0)
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88069, "Unsupported property value ({0})", "EC point");}
SBUtils.__Global.SetLength(ref pointX, xSize);
SBUtils.__Global.SetLength(ref pointY, ySize);
SBECCommon.__Global.BufferToPoint(q, domainParams, ref pointX, ref xSize, ref pointY, ref ySize);
SBUtils.__Global.SetLength(ref pointX, xSize);
SBUtils.__Global.SetLength(ref pointY, ySize);
domainParams.X = pointX;
domainParams.Y = pointY;
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
{
qx = SBBufferUtils.__Global.CloneArray(q);
// hasPublicPoint depends on both coordinates, so setting only one leaves it false.
hasPublicPoint = (qx != null ? qx.Length : 0) > 0 && (qy != null ? qy.Length : 0) > 0;
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
{
qy = SBBufferUtils.__Global.CloneArray(q);
hasPublicPoint = (qx != null ? qx.Length : 0) > 0 && (qy != null ? qy.Length : 0) > 0;
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
{
// For algorithm 29706 the value must be exactly 64 bytes: the first 32 become qx and the last 32
// qy, each byte-reversed, so q[31] ends up as qx[0].
if (algorithm == 29706)
{
int valueLen = q != null ? q.Length : 0;
if (valueLen != 64) { throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88077, "Invalid property value"); }
SBUtils.__Global.SetLength(ref qPoint, valueLen);
SBUtils.__Global.SetLength(ref qx, valueLen >> 1);
SBUtils.__Global.SetLength(ref qy, valueLen >> 1);
SBBufferUtils.__Global.SBMove(q, 0, qPoint, 0, valueLen);
SBBufferUtils.__Global.SBMove(q, 0, qx, 0, qx != null ? qx.Length : 0);
SBBufferUtils.__Global.SBMove(q, qx != null ? qx.Length : 0, qy, 0, qy != null ? qy.Length : 0);
qx = SBBufferUtils.__Global.GetReverseByteArray(qx);
qy = SBBufferUtils.__Global.GetReverseByteArray(qy);
hasPublicPoint = true;
}
else
{
xSize = 0; ySize = 0;
// An empty value returns without changing anything.
if ((q != null ? q.Length : 0) < 1) return;
byte format = q[0];
SBECCommon.__Global.BufferToPoint(q, domainParams, ref qx, ref xSize, ref qy, ref ySize);
if (xSize == 0 || ySize == 0)
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88069, "Unsupported property value ({0})", "EC point");}
SBUtils.__Global.SetLength(ref qx, xSize);
SBUtils.__Global.SetLength(ref qy, ySize);
SBECCommon.__Global.BufferToPoint(q, domainParams, ref qx, ref xSize, ref qy, ref ySize);
SBUtils.__Global.SetLength(ref qx, xSize);
SBUtils.__Global.SetLength(ref qy, ySize);
hasPublicPoint = (qx != null ? qx.Length : 0) > 0 && (qy != null ? qy.Length : 0) > 0;
SBUtils.__Global.SetLength(ref qPoint, q != null ? q.Length : 0);
SBBufferUtils.__Global.SBMove(q, 0, qPoint, 0, q != null ? q.Length : 0);
// The leading byte decides the point style: 2 or 3 set compression and leave hybridPoints as it
// was, 6 or 7 set both compression and hybrid, and any other value, such as 4, clears both.
if (format == 2 || format == 3) { compressPoints = true; } else if (format == 6 || format == 7) { compressPoints = true; hybridPoints = true; } else { compressPoints = false; hybridPoints = false; }
}
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
{
// hasPrivateValue follows whether the new value is non-empty, so an empty value clears it.
dValue = SBBufferUtils.__Global.CloneArray(q);
hasPrivateValue = (dValue != null ? dValue.Length : 0) > 0;
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS))
{
compressPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(q, false);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS))
{
hybridPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(q, false);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
{
hashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(q);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
{
gostParamSet = SBBufferUtils.__Global.CloneArray(q);
// The GOST parameter set OID also becomes the curve OID of domainParams.
domainParams.CurveOID = q;
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
{
gostDigestParamSet = SBBufferUtils.__Global.CloneArray(q);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
{
gostEncryptionParamSet = SBBufferUtils.__Global.CloneArray(q);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_STRLABEL))
{
strLabel = SBBufferUtils.__Global.CloneArray(q);
}
else if (SBBufferUtils.__Global.CompareContent(h, SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE))
{
saltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(q, 0);
}
}
}
/// <summary>
/// No attributes are stored: reading returns null and writing does nothing.
/// </summary>
[SecuritySafeCritical]
        public override byte[] GetKeyAttribute(byte[] h, ref bool q, byte[] ar = null)
{
byte[] @as = default; return @as;}
[SecuritySafeCritical]
        public override void SetKeyAttribute(byte[] h, byte[] q, bool ar)
{
}
/// <summary>
/// Neither preparation is supported, and both throw with code 88066; CancelPreparation does
/// nothing.
/// </summary>
[SecuritySafeCritical]
        public override void PrepareForEncryption(bool h = false)
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Unsupported feature");}
[SecuritySafeCritical]
        public override void PrepareForSigning(bool h = false)
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Unsupported feature");}
[SecuritySafeCritical]
        public override void CancelPreparation()
{
}
/// <summary>
/// Always false.
/// </summary>
[SecuritySafeCritical]
        public override bool AsyncOperationFinished()
{
return false;
}
/// <summary>
/// Compares by algorithm and key values, not by handles. It returns false for different algorithms,
/// and for any algorithm other than RSA, DSA or the elliptic curve ids this method checks. Unless q
/// (public parts only) is set, it throws when either key is secret but cannot be exported, because
/// its private part could not be compared.
/// </summary>
[SecuritySafeCritical]
        public override bool Equals(SBCryptoProv.TElCustomCryptoKey h, bool q, SBCryptoProv.TElCPParameters ar = null)
{
bool result = false;
// Different algorithm ids give false before any exportability check.
if (Algorithm != h.Algorithm) return result;
result = true;
// With q false, a secret key that cannot be exported, on either side, throws instead of returning
// false.
if (!q && ((h.IsSecret && !h.IsExportable) || (IsSecret && !IsExportable))) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88107, "Failed to export secret key");
byte[] other, own;
if (Algorithm == 29697)
{
result = result && GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, (byte[])null) == h.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null) && GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, (byte[])null) == h.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null);
other = h.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_M, null);
// Each comparison needs equal lengths before CompareMem, so a value that matches only as a prefix
// is unequal, and two empty values are equal. Worked: a 256-byte modulus against a 255-byte one
// fails on length alone.
result = result && (other != null ? other.Length : 0) == (rsaModulus != null ? rsaModulus.Length : 0) && SBBufferUtils.__Global.CompareMem(rsaModulus, 0, other, 0, rsaModulus != null ? rsaModulus.Length : 0);
other = h.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_E, null);
result = result && (other != null ? other.Length : 0) == (rsaExponent != null ? rsaExponent.Length : 0) && SBBufferUtils.__Global.CompareMem(rsaExponent, 0, other, 0, rsaExponent != null ? rsaExponent.Length : 0);
if (!q)
{
other = h.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_D, null);
// Private values are read through GetKeyProp on both keys, not from this key's fields.
own = GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_D, (byte[])null);
result = result && (other != null ? other.Length : 0) == (own != null ? own.Length : 0) && SBBufferUtils.__Global.CompareMem(own, 0, other, 0, own != null ? own.Length : 0);
}
}
else if (Algorithm == 29698)
{
other = h.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null);
result = result && (other != null ? other.Length : 0) == (dsaP != null ? dsaP.Length : 0) && SBBufferUtils.__Global.CompareMem(dsaP, 0, other, 0, dsaP != null ? dsaP.Length : 0);
other = h.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null);
result = result && (other != null ? other.Length : 0) == (dsaQ != null ? dsaQ.Length : 0) && SBBufferUtils.__Global.CompareMem(dsaQ, 0, other, 0, dsaQ != null ? dsaQ.Length : 0);
other = h.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null);
result = result && (other != null ? other.Length : 0) == (dsaG != null ? dsaG.Length : 0) && SBBufferUtils.__Global.CompareMem(dsaG, 0, other, 0, dsaG != null ? dsaG.Length : 0);
if (!q)
{
other = h.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_X, null);
own = GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_X, (byte[])null);
result = result && (other != null ? other.Length : 0) == (own != null ? own.Length : 0) && SBBufferUtils.__Global.CompareMem(own, 0, other, 0, own != null ? own.Length : 0);
}
other = h.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, null);
result = result && (other != null ? other.Length : 0) == (dsaY != null ? dsaY.Length : 0) && SBBufferUtils.__Global.CompareMem(dsaY, 0, other, 0, dsaY != null ? dsaY.Length : 0);
}
else if (SBCryptoProvWin32.__Global.CN(algorithm))
{
// The curve comparison assigns result directly; the steps before it only set it to true.
result = GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, (byte[])null) == h.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null);
other = h.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
result = result && (domainParams.P != null ? domainParams.P.Length : 0) == (other != null ? other.Length : 0) && SBBufferUtils.__Global.CompareMem(domainParams.P, 0, other, 0, domainParams.P != null ? domainParams.P.Length : 0);
other = h.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
result = result && (domainParams.A != null ? domainParams.A.Length : 0) == (other != null ? other.Length : 0) && SBBufferUtils.__Global.CompareMem(domainParams.A, 0, other, 0, domainParams.A != null ? domainParams.A.Length : 0);
other = h.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
result = result && (domainParams.B != null ? domainParams.B.Length : 0) == (other != null ? other.Length : 0) && SBBufferUtils.__Global.CompareMem(domainParams.B, 0, other, 0, domainParams.B != null ? domainParams.B.Length : 0);
other = h.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
result = result && (domainParams.N != null ? domainParams.N.Length : 0) == (other != null ? other.Length : 0) && SBBufferUtils.__Global.CompareMem(domainParams.N, 0, other, 0, domainParams.N != null ? domainParams.N.Length : 0);
other = h.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
result = result && (domainParams.X != null ? domainParams.X.Length : 0) == (other != null ? other.Length : 0) && SBBufferUtils.__Global.CompareMem(domainParams.X, 0, other, 0, domainParams.X != null ? domainParams.X.Length : 0);
other = h.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
result = result && (domainParams.Y != null ? domainParams.Y.Length : 0) == (other != null ? other.Length : 0) && SBBufferUtils.__Global.CompareMem(domainParams.Y, 0, other, 0, domainParams.Y != null ? domainParams.Y.Length : 0);
if (!q)
{
other = h.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
result = result && (dValue != null ? dValue.Length : 0) == (other != null ? other.Length : 0) && SBBufferUtils.__Global.CompareMem(dValue, 0, other, 0, dValue != null ? dValue.Length : 0);
}
other = h.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
result = result && (qx != null ? qx.Length : 0) == (other != null ? other.Length : 0) && SBBufferUtils.__Global.CompareMem(qx, 0, other, 0, qx != null ? qx.Length : 0);
other = h.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
result = result && (qy != null ? qy.Length : 0) == (other != null ? other.Length : 0) && SBBufferUtils.__Global.CompareMem(qy, 0, other, 0, qy != null ? qy.Length : 0);
}
else
{
// Any other algorithm, symmetric ones included, compares as unequal.
result = false;}
return result;
}
/// <summary>
/// Marks the container as persistent, so DestroyPrivateKeyContainer skips its final acquire call;
/// nothing is sent to the provider.
/// </summary>
[SecuritySafeCritical]
        public override void Persistentiate(SBCryptoProv.TElCPParameters h = null)
{
persistent = true;}
/// <summary>
/// Update and Commit do nothing.
/// </summary>
[SecuritySafeCritical]
        public override void Update(SBCryptoProv.TElCPParameters h = null)
{
}
[SecuritySafeCritical]
        public override void Commit(SBCryptoProv.TElCPParameters h = null)
{
}

/// <summary>
/// Builds a CNG public-key blob from qx and qy. It requires CN(algorithm), two non-empty
/// coordinates and Curve 25101, 25102 or 25103, each mapped to its own magic value; anything else
/// throws. The blob holds the magic and the coordinate length as little-endian 32-bit words,
/// followed by x and y padded to the same length.
/// </summary>
public byte[] GetCngEccPublicKeyBlob()
{
if (!SBCryptoProvWin32.__Global.CN(algorithm)) { throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available"); }
int xLen = qx != null ? qx.Length : 0;
int yLen = qy != null ? qy.Length : 0;
if (xLen == 0 || yLen == 0)
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88070, "Invalid key material");}
uint magic;
if (domainParams.Curve == 25101) { magic = 827540293u; }
else
{
if (domainParams.Curve == 25102) { magic = 861094725u; }
else
{
if (domainParams.Curve == 25103) { magic = 894649157u; }
else
{
throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Unsupported key material");}
}
}
byte[] y, x; int coordLen;
// The shorter coordinate gets leading zero bytes: qx of 31 bytes and qy of 32 give x as one 0 byte
// followed by qx, coordLen 32, and a 72-byte blob (8 + 2 * 32).
if (xLen < yLen)
{
y = SBBufferUtils.__Global.CloneArray(qy);
x = SBBufferUtils.__Global.PrefixByteArray(qx, yLen - xLen, 0); coordLen = yLen;}
else
{
if (yLen < xLen)
{
x = SBBufferUtils.__Global.CloneArray(qx);
y = SBBufferUtils.__Global.PrefixByteArray(qy, xLen - yLen, 0); coordLen = xLen;}
else
{
x = SBBufferUtils.__Global.CloneArray(qx);
y = SBBufferUtils.__Global.CloneArray(qy);
coordLen = xLen;
}
}
byte[] blob = default;
SBUtils.__Global.SetLength(ref blob, 8 + 2 * coordLen);
SBBufferUtils.__Global.SBMove(x, 0, blob, 8, coordLen);
SBBufferUtils.__Global.SBMove(y, 0, blob, 8 + coordLen, coordLen);
SBBufferUtils.__Global.WriteDWordToByteArrayLE(magic, blob, 0);
SBBufferUtils.__Global.WriteDWordToByteArrayLE((uint)coordLen, blob, 4);
return blob;
}
/// <summary>
/// Metaclass that lets the framework create Win32CryptoKey instances from a provider; the static
/// constructor builds the single shared Instance, which GetMetaClass returns.
/// </summary>
public sealed class Win32CryptoKeyMetaClass : SBCryptoProv.TElCustomCryptoKey.MetaClass
{

internal static readonly Win32CryptoKey.Win32CryptoKeyMetaClass Instance;

        public Win32CryptoKeyMetaClass() : base()
{
}
public override System.Type get_ActualType() { return typeof(Win32CryptoKey); }
static Win32CryptoKeyMetaClass()
{
Instance = new Win32CryptoKey.Win32CryptoKeyMetaClass(); }
public override object @new(SBCryptoProv.TElCustomCryptoProvider h)
{
return new Win32CryptoKey(h);
}
}
public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass() { return Win32CryptoKey.Win32CryptoKeyMetaClass.Instance; }
/// <summary>
/// Maps the library's mode numbers to the value written as the key's mode parameter: 0 and 2 give
/// 1, 3 gives 4, 5 gives 2, and any other mode, 1 included, gives 0.
/// </summary>
private uint ModeToCryptMode(int mode)
{
switch (mode)
{
case 0:
case 2:
return (uint)1; case 3:
return (uint)4; case 5:
return (uint)2;}
return (uint)0;}
}
}
