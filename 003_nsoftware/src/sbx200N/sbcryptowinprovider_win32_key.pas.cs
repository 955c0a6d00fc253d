/*
 * Presents a key held by the Windows CryptoAPI or CNG as the library's generic key type. One
 * object holds all of the following: a certificate context, CryptoAPI key and provider handles,
 * CNG handles, raw symmetric key bytes, and decoded RSA, DSA and elliptic-curve components.
 * Importing key material decodes the input and picks the first usable entry of the provider's
 * FProviderInfos list for the algorithm. It then creates a key container and imports a blob built
 * by SBMSKeyBlob into it. SetKeyProp lets callers fill fields piecemeal and, for DSA, rebuilds the
 * CryptoAPI key once all four components are present. Provider contexts are reference-counted:
 * ownsProvHandle decides whether this object releases provHandle, AcquireContext can keep a cached
 * context holding its own reference, and Clone adds references instead of reopening. Reset
 * performs the full teardown, destroying key handles before releasing contexts, and the
 * constructor, ClearPublic, Generate and ReleaseResources all go through it.
 */
namespace sbx200N {
    internal sealed partial class Win32CryptoKey : SBCryptoProv.TElCustomCryptoKey {
        /// <summary>
        /// Certificate context pointer, set through SetKeyProp with SB_KEYPROP_WIN32_CERTCONTEXT.
        /// While it is non-zero, GetIsSecret and the private-key loading paths work through the
        /// certificate instead of the container fields. Reset frees it with
        /// CertFreeCertificateContext.
        /// </summary>
        protected internal nint certContext;
        /// <summary>
        /// Private key data extracted by SBMSKeyBlob.ParseMSKeyBlob from an exported blob, or the
        /// raw bytes given to ImportSecret. A non-empty value is enough for GetIsExportable to
        /// answer true without touching the certificate.
        /// </summary>
        protected internal byte[] secretKeyBlob;
        /// <summary>
        /// Raw bytes given to ImportPublic, or key data parsed from an exported public blob.
        /// ParsePublicKeyBlob derives rsaModulus and rsaPublicExponent, or dsaY, from it.
        /// </summary>
        protected internal byte[] publicKeyBlob;
        /// <summary>
        /// Passed as the last argument of SBRSA.DecodePublicKey in ParsePublicKeyBlob, so it
        /// selects how publicKeyBlob is decoded there. It is set through SB_KEYPROP_RSA_RAWKEY and
        /// cleared by Reset.
        /// </summary>
        protected internal bool rawRSAKey;
        /// <summary>
        /// RSA public components kept next to the CryptoAPI key so that Equals can compare them
        /// without exporting anything. The RSA import methods and ParsePublicKeyBlob fill them.
        /// </summary>
        protected internal byte[] rsaModulus;
        protected internal byte[] rsaPublicExponent;
        /// <summary>
        /// DSA domain parameters and public value. UpdateDSAPublicKey does nothing until all four
        /// of them are non-empty.
        /// </summary>
        protected internal byte[] dsaP;
        protected internal byte[] dsaQ;
        protected internal byte[] dsaG;
        protected internal byte[] dsaY;
        /// <summary>
        /// Algorithm code of the key. Reset sets it to 32767, so Generate has to save and restore
        /// it around its own Reset call.
        /// </summary>
        protected internal int algorithm;
        /// <summary>
        /// CryptoAPI key handle. It is destroyed before the provider context it came from is
        /// released, both in Reset and in the import paths.
        /// </summary>
        protected internal nint keyHandle;
        /// <summary>
        /// Provider context: a CryptoAPI context, or a CNG storage provider when cngKeyHandle is
        /// also set. ownsProvHandle tells whether this object has to release it.
        /// </summary>
        protected internal nint provHandle;
        /// <summary>
        /// CNG key handle. Together with a non-zero provHandle it makes IsCNGProvHandle true, and
        /// that selects the CNG release path in Reset.
        /// </summary>
        protected internal nint cngKeyHandle;
        /// <summary>
        /// Context kept by AcquireContext when key-context caching is on. The cache holds a
        /// reference of its own, added when the entry is stored; Reset and
        /// DestroyPrivateKeyContainer drop it.
        /// </summary>
        protected internal nint cachedProvHandle;
        /// <summary>
        /// Further provider context. It is released in Reset and DestroyPrivateKeyContainer, shared
        /// with an added reference by Clone, and given new PINs by SetKeyProp.
        /// </summary>
        protected internal nint extraProvHandle;
        /// <summary>
        /// Key spec that AcquireContext returns on a cache hit. It is zeroed whenever the cached
        /// context is dropped.
        /// </summary>
        protected internal uint cachedKeySpec;
        /// <summary>
        /// CNG key handle paired with cachedProvHandle. AcquireContext hands it out without taking
        /// a new reference, which is why LoadPrivateKeyFromContext does not free it.
        /// </summary>
        protected internal nint cachedCngKeyHandle;
        /// <summary>
        /// Raw symmetric key bytes. SetValue stores its input through CloneArray, and Generate
        /// fills this array with random bytes. Reset leaves both this field and iv as they are.
        /// </summary>
        protected internal byte[] keyValue;
        /// <summary>
        /// IV for symmetric keys. SetIV pushes it into the CryptoAPI key only when it has at least
        /// 8 bytes; ImportSymmetricKey pushes it only when the mode takes one.
        /// </summary>
        protected internal byte[] iv;
        /// <summary>
        /// Label and salt size, set through SB_KEYPROP_STRLABEL and SB_KEYPROP_SALT_SIZE. Reset
        /// empties the label and sets saltSize to 20.
        /// </summary>
        protected internal byte[] strLabel;
        protected internal int saltSize;
        /// <summary>
        /// True when this object must release provHandle. ImportSymmetricKey sets it false because
        /// its prov belongs to the caller. Clone copies the flag and adds a reference to the shared
        /// context only when it is true.
        /// </summary>
        protected internal bool ownsProvHandle;
        /// <summary>
        /// Provider type and name used when the container was created. DestroyPrivateKeyContainer
        /// passes them again when it reopens the container by name.
        /// </summary>
        protected internal int containerProvType;
        protected internal string containerProvName;
        /// <summary>
        /// Name of the container made by CreatePrivateKeyContainer: the given name, a random name
        /// with an "SBB" prefix, or empty for an in-memory container. An empty name keeps Reset and
        /// DestroyPrivateKeyContainer from acting on any container by name.
        /// </summary>
        protected internal string containerName;
        /// <summary>
        /// Optional overrides from SetKeyProp. When non-empty, they replace the provider name or
        /// container name read from the certificate or from the chosen FProviderInfos entry.
        /// </summary>
        protected internal string providerNameProp;
        protected internal string containerNameProp;
        /// <summary>
        /// PINs sent as provider parameters 32 and 33. SetContainerPins sends them to each newly
        /// acquired context, and SetKeyProp sends a changed PIN to the contexts already open.
        /// </summary>
        protected internal byte[] keyExchangePin;
        protected internal byte[] signaturePin;
        /// <summary>
        /// Flags read by GetIsSecret for container keys without a certificate: either one being
        /// true makes the key count as secret. ImportSecret sets secretImported; the public-key
        /// paths clear both.
        /// </summary>
        protected internal bool secretImported;
        protected internal bool secretGenerated;
        /// <summary>
        /// Set once CreatePrivateKeyContainer succeeds. Clone sets it false on the copy, so only
        /// the object that created a container removes it when resetting.
        /// </summary>
        protected internal bool containerCreated;
        /// <summary>
        /// While true, DestroyPrivateKeyContainer forgets the container but does not act on it.
        /// Persistentiate sets it; Reset and CreatePrivateKeyContainer clear it.
        /// </summary>
        protected internal bool persistent;
        /// <summary>
        /// Key spec read from the certificate's key-provider property, or fixed to 2 by
        /// AcquireKeyContextAES; AcquireContext hands it back as keySpecValue. pubKeySpec receives
        /// the key spec read by AcquireCertificateContextPub.
        /// </summary>
        protected internal uint keySpec;
        protected internal uint pubKeySpec;
        /// <summary>
        /// Set by ReleaseResources so that teardown runs only once, even when Dispose is called
        /// again.
        /// </summary>
        protected internal bool finalized;
        /// <summary>
        /// EC domain parameters. The constructor creates this object and Reset only resets it, so
        /// it stays non-null until ReleaseResources frees it.
        /// </summary>
        protected internal SBECCommon.TElECDomainParameters ecDomainParams;
        /// <summary>
        /// ecPublicSet is true once both ecQX and ecQY have bytes, or after a 64-byte Q for
        /// algorithm 29706. ecSecretSet follows whether ecD has bytes.
        /// </summary>
        protected internal bool ecPublicSet;
        protected internal bool ecSecretSet;
        /// <summary>
        /// Public point coordinates, the encoded point as it was given, and the private scalar.
        /// </summary>
        protected internal byte[] ecQX;
        protected internal byte[] ecQY;
        protected internal byte[] ecQ;
        protected internal byte[] ecD;
        /// <summary>
        /// Point encoding flags. They are set explicitly, or inferred from the leading byte of an
        /// SB_KEYPROP_EC_Q value.
        /// </summary>
        protected internal bool ecCompressPoints;
        protected internal bool ecHybridPoints;
        protected internal bool ecFlag;
        /// <summary>
        /// Hash algorithm looked up from the OID given through SB_KEYPROP_HASH_ALGORITHM.
        /// </summary>
        protected internal int hashAlgorithm;
        /// <summary>
        /// Parameter-set OIDs kept as given. Setting SB_KEYPROP_GOST_R3410_PARAMSET also sets the
        /// curve OID of ecDomainParams.
        /// </summary>
        protected internal byte[] gostParamSet;
        protected internal byte[] gostDigestParamSet;
        protected internal byte[] gostEncryptionParamSet;
        /// <summary>
        /// With checkOnly, reports whether the certificate's private key could be exported;
        /// otherwise it exports the key into secretKeyBlob. It returns false at once when there is
        /// no certificate context. All other work is done by LoadPrivateKeyFromContext.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal bool LoadPrivateKeyFromCertificate(bool checkOnly = false) {
            nint store = default(nint);
            bool result = false;
            System.IntPtr context = GetCertificateContext(ref store);
            if (context == (nint)0) return result;
            return LoadPrivateKeyFromContext(context, checkOnly);
        }
        /// <summary>
        /// Returns certContext unchanged. When it is non-zero, the CERT_CONTEXT it points to is
        /// marshalled only to read hCertStore into store. With a zero context, store keeps whatever
        /// value the caller passed in.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal nint GetCertificateContext(ref nint store) {
            System.IntPtr context = certContext;
            if (context != (nint)0) {
                SBWinCrypt.CERT_CONTEXT certInfo = new SBWinCrypt.CERT_CONTEXT();
                System.Runtime.InteropServices.Marshal.PtrToStructure<SBWinCrypt.CERT_CONTEXT>(context, certInfo);
                store = certInfo.hCertStore;
            }
            return context;
        }
        /// <summary>
        /// Opens a provider context through AcquireContext, so a cached context may be reused. It
        /// looks up the user key under the remembered key spec and, if that fails, under the other
        /// of the two specs. The first key found goes to ExportPrivateKey. Returns false when no
        /// context can be acquired or when neither spec yields a key.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal bool LoadPrivateKeyFromContext(nint store, bool checkOnly = false) {
            nint userKey = default(nint);
            bool result = false;
            uint keySpecValue = 0u;
            nint prov = 0;
            nint cngKey = 0;
            if (AcquireContext(ref prov, ref keySpecValue, ref cngKey, false, GetCacheKeyContexts())) {
                uint alternativeSpec;
                // Specs 1 and 2 are each other's alternative. A remembered spec of 2 tries 1 next;
                // any other value, including 0 or 1, tries 2.
                if (keySpecValue == 2u) alternativeSpec = 1u; else alternativeSpec = 2u;
                try {
                    // Each user key handle is destroyed in its own finally block, so an export
                    // that throws still gives the handle back before the context is released.
                    if (SBWinCrypt.__Global.CryptGetUserKey(prov, keySpecValue, ref userKey) != 0u) {
                        try {
                            result = ExportPrivateKey(prov, userKey, checkOnly);
                        } finally {
                            SBWinCrypt.__Global.CryptDestroyKey(userKey);
                        }
                    } else if (SBWinCrypt.__Global.CryptGetUserKey(prov, alternativeSpec, ref userKey) != 0u) {
                        try {
                            result = ExportPrivateKey(prov, userKey, checkOnly);
                        } finally {
                            SBWinCrypt.__Global.CryptDestroyKey(userKey);
                        }
                    }
                } finally {
                    // The debug line is written only when a dumper is installed with a non-default
                    // level; it does not affect the release that follows.
                    if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "LoadPrivateKeyFromContext", "Releasing context (9)");
                    // The release has to match how the context was obtained: a non-zero CNG key
                    // means a CNG storage provider, otherwise a CryptoAPI context. On a cache hit
                    // AcquireContext added a reference, so this release leaves the cache's own
                    // reference in place.
                    if ((System.IntPtr)prov != (nint)0) {
                        if ((System.IntPtr)cngKey != (nint)0) SBCryptoProvWin32.__Global.j().FreeCNGStorageProvider(prov); else SBWinCrypt.__Global.CryptReleaseContext(prov, 0u);
                    }
                    // A CNG key handed out from the cache still belongs to the cache.
                    if ((System.IntPtr)cngKey != (nint)0 && cngKey != cachedCngKeyHandle) SBWinCrypt.__Global.NCryptFreeObject(cngKey);
                }
            }
            return result;
        }
        /// <summary>
        /// Exports the private key with CryptExportKey using blob type 7 and keeps, in
        /// secretKeyBlob, only the key data that SBMSKeyBlob.ParseMSKeyBlob extracts. Export and
        /// parse each run twice: the first call learns the size, the second fills a buffer of that
        /// size. With checkOnly it stops after the size query and reports whether that size was
        /// non-zero, so nothing is copied. A failed export or a non-zero parse result gives false
        /// and leaves secretKeyBlob as it was.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal bool ExportPrivateKey(nint prov, nint key, bool checkOnly = false) {
            byte[] algIdParam = null;
            byte[] blob = null;
            nint hash = default(nint);
            byte[] password = null;
            SBUtils.__Global.SetLength(ref password, 0);
            bool result = true;
            uint blobSize = 0u;
            nint exportKey = 0;
            System.Runtime.InteropServices.GCHandle handle;
            uint algId;
            // Extra preparation runs only for algorithm 29700. A hash object is created on the
            // provider and fed the bytes of a fixed string, and a four-byte parameter is then set
            // on exportKey.
            if (algorithm == 29700) {
                SBWinCrypt.__Global.CryptCreateHash(prov, 32798u, 0, 0u, ref hash);
                password = SBUtils.__Global.BytesOfString("password");
                handle = System.Runtime.InteropServices.GCHandle.Alloc(password, System.Runtime.InteropServices.GCHandleType.Pinned);
                try {
                    nint passwordPtr = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement<byte>(password, 0);
                    int passwordLength;
                    if (password != null) passwordLength = ((System.Array)password).Length; else {
                        passwordLength = 0;
                    }
                    SBWinCrypt.__Global.CryptHashData(hash, passwordPtr, (uint)passwordLength, 0u);
                } finally {
                    handle.Free();
                }
                algId = 26143u;
                SBUtils.__Global.SetLength(ref algIdParam, 4);
                // The identifier is written little-endian, low byte first, the same packing used
                // for the cipher mode in ImportSymmetricKey.
                algIdParam[0] = (byte)(algId & 255u);
                algIdParam[1] = (byte)(algId >> 8 & 255u);
                algIdParam[2] = (byte)(algId >> 16 & 255u);
                algIdParam[3] = (byte)(algId >> 24);
                handle = System.Runtime.InteropServices.GCHandle.Alloc(algIdParam, System.Runtime.InteropServices.GCHandleType.Pinned);
                try {
                    SBWinCrypt.__Global.CryptSetKeyParam(exportKey, 7u, System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement<byte>(algIdParam, 0), 0u);
                } finally {
                    handle.Free();
                }
            }
            // Size query: with a null output pointer, CryptExportKey writes the required length
            // into blobSize and writes no key data.
            if (SBWinCrypt.__Global.CryptExportKey(key, exportKey, 7u, 0u, System.IntPtr.Zero, ref blobSize) == 0u) {
                result = false;
                return result;
            }
            // checkOnly never allocates or parses: a non-zero reported size is taken as proof the
            // key can be exported.
            if (checkOnly) {
                result = blobSize != 0u;
                return result;
            }
            SBUtils.__Global.SetLength(ref blob, (int)blobSize);
            // The export goes into unmanaged memory and is then copied into the managed blob. The
            // finally block frees that memory and empties the blob on every path.
            nint buffer = System.Runtime.InteropServices.Marshal.AllocCoTaskMem((int)blobSize);
            try {
                if (SBWinCrypt.__Global.CryptExportKey(key, exportKey, 7u, 0u, buffer, ref blobSize) != 0u) {
                    int keySize = 0;
                    // The second call may report a smaller size than the first, so the managed
                    // array is cut to the final length before the copy.
                    SBUtils.__Global.SetLength(ref blob, (int)blobSize);
                    System.Runtime.InteropServices.Marshal.Copy(buffer, blob, 0, (int)blobSize);
                    byte[] keyData = null;
                    int blobType;
                    // The first parse only reports keySize. keyData is then sized to match, and
                    // only the second parse's result decides success.
                    SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keySize, out blobType);
                    SBUtils.__Global.SetLength(ref keyData, keySize);
                    int parseResult = SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keySize, out blobType);
                    // The parsed data is stored through CloneArray because blob and keyData are
                    // scratch arrays of this call.
                    if (parseResult == 0) secretKeyBlob = SBUtils.__Global.CloneArray(keyData); else result = false;
                } else result = false;
            } finally {
                SBUtils.__Global.SetLength(ref blob, 0);
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(buffer);
            }
            return result;
        }
        /// <summary>
        /// Uses the same two-call export and double parse as ExportPrivateKey, with blob type 6, no
        /// export key and no check-only mode. The parsed key data goes into publicKeyBlob; any
        /// failure gives false.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal bool ExportPublicKey(nint prov, nint key) {
            byte[] blob = null;
            bool result = true;
            uint blobSize = 0u;
            if (SBWinCrypt.__Global.CryptExportKey(key, 0, 6u, 0u, System.IntPtr.Zero, ref blobSize) == 0u) {
                result = false;
                return result;
            }
            SBUtils.__Global.SetLength(ref blob, (int)blobSize);
            nint buffer = System.Runtime.InteropServices.Marshal.AllocCoTaskMem((int)blobSize);
            try {
                if (SBWinCrypt.__Global.CryptExportKey(key, 0, 6u, 0u, buffer, ref blobSize) != 0u) {
                    int keySize = 0;
                    SBUtils.__Global.SetLength(ref blob, (int)blobSize);
                    System.Runtime.InteropServices.Marshal.Copy(buffer, blob, 0, (int)blobSize);
                    byte[] keyData = null;
                    int blobType;
                    SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keySize, out blobType);
                    SBUtils.__Global.SetLength(ref keyData, keySize);
                    int parseResult = SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keySize, out blobType);
                    if (parseResult == 0) publicKeyBlob = SBUtils.__Global.CloneArray(keyData); else result = false;
                } else result = false;
            } finally {
                SBUtils.__Global.SetLength(ref blob, 0);
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(buffer);
            }
            return result;
        }
        /// <summary>
        /// Opens a context for the container named in the certificate's key-provider property
        /// (property 2), with provider type 24, no provider name, and the flags stored in that
        /// property. A non-empty containerNameProp replaces the container name from the
        /// certificate. keySpec is taken from the property even when the acquire fails; PINs are
        /// set only on success. Returns false without a certificate context or when the property
        /// cannot be read.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal bool AcquireCertificateContextAES(ref nint prov) {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextAES", "Start");
            bool result = false;
            if ((System.IntPtr)certContext == (nint)0) return result;
            uint propSize = 0u;
            // The first call passes a null buffer to learn the property size. The second fills a
            // buffer of that size, which the finally block frees.
            SBWinCrypt.__Global.CertGetCertificateContextProperty(certContext, 2u, System.IntPtr.Zero, ref propSize);
            nint propBuffer = System.Runtime.InteropServices.Marshal.AllocCoTaskMem((int)propSize);
            try {
                if (SBWinCrypt.__Global.CertGetCertificateContextProperty(certContext, 2u, propBuffer, ref propSize) != 0u) {
                    SBWinCrypt._CRYPT_KEY_PROV_INFO provInfo = new SBWinCrypt._CRYPT_KEY_PROV_INFO();
                    // The container name is read through pwszContainerName while propBuffer is
                    // still allocated, that is, before the finally block frees it.
                    System.Runtime.InteropServices.Marshal.PtrToStructure<SBWinCrypt._CRYPT_KEY_PROV_INFO>(propBuffer, provInfo);
                    string nameProp = containerNameProp;
                    int namePropLength;
                    if ((object)nameProp != null) namePropLength = nameProp.Length; else {
                        namePropLength = 0;
                    }
                    string container;
                    if (namePropLength == 0) container = System.Runtime.InteropServices.Marshal.PtrToStringUni(provInfo.pwszContainerName); else container = containerNameProp;
                    result = !(SBWinCrypt.__Global.CryptAcquireContext(ref prov, container, null, 24u, provInfo.dwFlags) == 0u);
                    keySpec = provInfo.dwKeySpec;
                    if (result) SetContainerPins(prov);
                }
            } finally {
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(propBuffer);
            }
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)) if (result) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextAES", "Result=true"); else SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextAES", "Result=false");
            return result;
        }
        /// <summary>
        /// Opens the container in containerName with provider type 24, no provider name and no
        /// flags. keySpec is set to 2 whatever the result; PINs are applied only when the acquire
        /// succeeded.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal bool AcquireKeyContextAES(ref nint prov) {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireKeyContextAES", "Start");
            bool result = !(SBWinCrypt.__Global.CryptAcquireContext(ref prov, containerName, null, 24u, 0u) == 0u);
            keySpec = 2u;
            if (result) SetContainerPins(prov);
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)) if (result) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireKeyContextAES", "Result=true"); else SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireKeyContextAES", "Result=false");
            return result;
        }
        /// <summary>
        /// Works like AcquireCertificateContextAES, except that the provider name and type also
        /// come from the certificate's key-provider property, with providerNameProp overriding the
        /// name. The acquire passes no flags, and the key spec is stored in pubKeySpec instead of
        /// keySpec.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal bool AcquireCertificateContextPub(ref nint prov) {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextPub", "Start");
            bool result = false;
            if ((System.IntPtr)certContext == (nint)0) return result;
            uint propSize = 0u;
            SBWinCrypt.__Global.CertGetCertificateContextProperty(certContext, 2u, System.IntPtr.Zero, ref propSize);
            nint propBuffer = System.Runtime.InteropServices.Marshal.AllocCoTaskMem((int)propSize);
            try {
                if (SBWinCrypt.__Global.CertGetCertificateContextProperty(certContext, 2u, propBuffer, ref propSize) != 0u) {
                    SBWinCrypt._CRYPT_KEY_PROV_INFO provInfo = new SBWinCrypt._CRYPT_KEY_PROV_INFO();
                    System.Runtime.InteropServices.Marshal.PtrToStructure<SBWinCrypt._CRYPT_KEY_PROV_INFO>(propBuffer, provInfo);
                    string nameProp = containerNameProp;
                    int namePropLength;
                    if ((object)nameProp != null) namePropLength = nameProp.Length; else {
                        namePropLength = 0;
                    }
                    string container;
                    if (namePropLength == 0) container = System.Runtime.InteropServices.Marshal.PtrToStringUni(provInfo.pwszContainerName); else container = containerNameProp;
                    string providerProp = providerNameProp;
                    int providerPropLength;
                    if ((object)providerProp != null) providerPropLength = providerProp.Length; else {
                        providerPropLength = 0;
                    }
                    string provider;
                    if (providerPropLength == 0) provider = System.Runtime.InteropServices.Marshal.PtrToStringUni(provInfo.pwszProvName); else provider = providerNameProp;
                    // Here the provider type comes from the certificate's property;
                    // AcquireCertificateContextAES always asks for type 24.
                    result = !(SBWinCrypt.__Global.CryptAcquireContext(ref prov, container, provider, provInfo.dwProvType, 0u) == 0u);
                    pubKeySpec = provInfo.dwKeySpec;
                    if (result) SetContainerPins(prov);
                }
            } finally {
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(propBuffer);
            }
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)) if (result) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextPub", "Result=true"); else SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextPub", "Result=false");
            return result;
        }
        /// <summary>
        /// Gives the caller a provider context, the key spec to use and, for CNG, a key handle.
        /// Without caching, or when silent, each call takes a fresh result from K. With caching,
        /// the first successful call stores the context and adds a reference for the cache, and
        /// each later call returns the stored context with one more reference. Either way the
        /// caller can release what it receives. A CNG key returned from the cache is the cached
        /// handle itself, and the caller must not free it.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal bool AcquireContext(ref nint prov, ref uint keySpecValue, ref nint cngKey, bool silent, bool useCache) {
            cngKey = 0;
            bool result;
            // The condition reads silent || !useCache, so a silent request never touches the
            // cache.
            if (!silent ? !useCache : true) {
                result = K(ref prov, ref cngKey, silent);
                // keySpecValue stays unchanged when K fails.
                if (result) keySpecValue = keySpec;
            } else if ((System.IntPtr)cachedProvHandle != (nint)0) {
                prov = cachedProvHandle;
                keySpecValue = cachedKeySpec;
                // IsCachedCNGHandle tests the cached pair, which decides whether a CryptoAPI
                // reference or a CNG storage-provider reference is added for this caller.
                if (!IsCachedCNGHandle()) SBWinCrypt.__Global.CryptContextAddRef(prov, 0, 0u); else {
                    cngKey = cachedCngKeyHandle;
                    SBCryptoProvWin32.__Global.j().CNGStorageProviderAddRef(prov);
                }
                result = true;
            } else {
                result = K(ref prov, ref cngKey, silent);
                // Only a success with a non-zero context is cached. A success with a zero context
                // is returned uncached, and keySpecValue is then left untouched.
                if (!result ? false : (System.IntPtr)prov != (nint)0) {
                    keySpecValue = keySpec;
                    // The cache fields are written before IsCachedCNGHandle runs, so it sees the
                    // new pair. Example: K returns a context with a non-zero CNG key, so the cache
                    // takes a CNG storage-provider reference; with a zero CNG key it calls
                    // CryptContextAddRef instead.
                    cachedProvHandle = prov;
                    cachedCngKeyHandle = cngKey;
                    if (!IsCachedCNGHandle()) SBWinCrypt.__Global.CryptContextAddRef(prov, 0, 0u); else SBCryptoProvWin32.__Global.j().CNGStorageProviderAddRef(prov);
                    cachedKeySpec = keySpec;
                }
            }
            return result;
        }
        /// <summary>
        /// Fills the decoded public components from publicKeyBlob: rsaModulus and rsaPublicExponent
        /// for algorithm 29697, dsaY for 29698. It does nothing for other algorithms or an empty
        /// blob. Decoding failures do not throw; they leave the components empty.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void ParsePublicKeyBlob() {
            byte[] extra = null;
            byte[] unused = null;
            byte[] blob = publicKeyBlob;
            int blobLength;
            if (blob != null) {
                blobLength = ((System.Array)blob).Length;
            } else {
                blobLength = 0;
            }
            if (blobLength > 0) {
                if (Algorithm == 29697) {
                    int modulusSize = 0;
                    int exponentSize = 0;
                    // Size pass: DecodePublicKey gets no output buffers here and only reports the
                    // two sizes, both of which are needed before the real decode.
                    SBRSA.__Global.DecodePublicKey(publicKeyBlob, ref unused, ref modulusSize, ref unused, ref exponentSize, ref extra, rawRSAKey);
                    bool empty;
                    // A zero or negative size for either part counts as no key, and both
                    // components are emptied. Example: a modulus size of 256 with an exponent size
                    // of 0 clears both.
                    if (modulusSize <= 0) {
                        empty = true;
                    } else {
                        empty = exponentSize <= 0;
                    }
                    if (empty) {
                        SBUtils.__Global.SetLength(ref rsaModulus, 0);
                        SBUtils.__Global.SetLength(ref rsaPublicExponent, 0);
                        return;
                    }
                    SBUtils.__Global.SetLength(ref rsaModulus, modulusSize);
                    SBUtils.__Global.SetLength(ref rsaPublicExponent, exponentSize);
                    // Decode pass into buffers of the reported sizes. The final sizes can be
                    // smaller, so both arrays are cut again before TrimKeyMaterial passes them
                    // through x.
                    if (SBRSA.__Global.DecodePublicKey(publicKeyBlob, ref rsaModulus, ref modulusSize, ref rsaPublicExponent, ref exponentSize, ref extra, rawRSAKey)) {
                        SBUtils.__Global.SetLength(ref rsaModulus, modulusSize);
                        SBUtils.__Global.SetLength(ref rsaPublicExponent, exponentSize);
                        TrimKeyMaterial();
                    } else {
                        SBUtils.__Global.SetLength(ref rsaModulus, 0);
                        SBUtils.__Global.SetLength(ref rsaPublicExponent, 0);
                    }
                } else if (Algorithm == 29698) {
                    SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
                    try {
                        bool loaded = false;
                        // The DSA public value must be a single ASN.1 INTEGER (tag 2). Anything
                        // else, such as several fields, leaves dsaY empty.
                        if (tag.LoadFromBuffer(publicKeyBlob, 0, blobLength)) {
                            bool isInteger;
                            if (tag.Count == 1) {
                                isInteger = tag.GetField(0).CheckType(2, false);
                            } else {
                                isInteger = false;
                            }
                            if (isInteger) {
                                dsaY = ((SBASN1Tree.TElASN1SimpleTag)tag.GetField(0)).Content;
                                loaded = true;
                            }
                        }
                        if (!loaded) {
                            SBUtils.__Global.SetLength(ref dsaY, 0);
                        }
                    } finally {
                        // FreeAndNil takes an object reference, so the tag goes through a local of
                        // that type and is written back.
                        object tagObject = tag;
                        SBUtils.__Global.FreeAndNil(ref tagObject);
                        tag = (SBASN1Tree.TElASN1ConstrainedTag)tagObject;
                    }
                }
            }
        }
        /// <summary>
        /// Replaces each of the six RSA and DSA component arrays with what x returns for it.
        /// SetKeyProp passes each incoming DSA component through the same x.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void TrimKeyMaterial() {
            rsaModulus = SBCryptoProvWin32.__Global.x(rsaModulus);
            rsaPublicExponent = SBCryptoProvWin32.__Global.x(rsaPublicExponent);
            dsaP = SBCryptoProvWin32.__Global.x(dsaP);
            dsaQ = SBCryptoProvWin32.__Global.x(dsaQ);
            dsaG = SBCryptoProvWin32.__Global.x(dsaG);
            dsaY = SBCryptoProvWin32.__Global.x(dsaY);
        }
        /// <summary>
        /// Builds a key blob from keyValue, imports it into prov as the new keyHandle, then sets
        /// the IV and cipher mode on it. It runs only for symmetric algorithms, checked on
        /// cipher.s; otherwise nothing changes. The previous keyHandle is destroyed first, even if
        /// the import then throws. Afterwards the object uses prov without owning it, so Reset does
        /// not release it.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void ImportSymmetricKey(vQX cipher, int mode, nint prov) {
            byte[] blob = null;
            byte[] modeParam = null;
            if (SBConstants.__Global.IsSymmetricKeyAlgorithm(cipher.s)) {
                if ((System.IntPtr)keyHandle != (nint)0) SBWinCrypt.__Global.CryptDestroyKey(keyHandle);
                keyHandle = 0;
                byte[] value = keyValue;
                int valueLength;
                if (value != null) valueLength = ((System.Array)value).Length; else {
                    valueLength = 0;
                }
                // Layout: 4 fixed header bytes, the algorithm identifier cipher.c little-endian,
                // the key length little-endian, then the key bytes. Example: a 16-byte key gives a
                // 28-byte blob whose bytes 8 to 11 are 16, 0, 0, 0.
                SBUtils.__Global.SetLength(ref blob, 12 + valueLength);
                blob[0] = 8;
                blob[1] = 2;
                blob[2] = 0;
                blob[3] = 0;
                blob[4] = (byte)(cipher.c & 255);
                blob[5] = (byte)(cipher.c >> 8 & 255);
                blob[6] = (byte)(cipher.c >> 16 & 255);
                blob[7] = (byte)(cipher.c >> 24 & 255);
                blob[8] = (byte)(valueLength & 255);
                blob[9] = (byte)(valueLength >> 8 & 255);
                blob[10] = (byte)(valueLength >> 16 & 255);
                blob[11] = (byte)(valueLength >> 24 & 255);
                SBUtils.__Global.SBMove(keyValue, 0, blob, 12, valueLength);
                nint importedKey = 0;
                System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(blob, System.Runtime.InteropServices.GCHandleType.Pinned);
                int error;
                try {
                    nint blobPtr = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement<byte>(blob, 0);
                    int blobLength;
                    if (blob != null) blobLength = ((System.Array)blob).Length; else {
                        blobLength = 0;
                    }
                    // On failure the Win32 error code is read right after the call and carried in
                    // the exception; the pinned blob is still released by the finally block.
                    if (SBWinCrypt.__Global.CryptImportKey(prov, blobPtr, (uint)blobLength, 0, 0u, ref importedKey) == 0u) {
                        error = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                        throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88265, error, "Win32 error: {0}", error);
                    }
                } finally {
                    handle.Free();
                }
                // Modes 5 and 1 take no IV. For any other mode an IV is set only when iv has
                // bytes.
                bool noIVMode = mode == 5 || mode == 1;
                bool setIV;
                if (!noIVMode) {
                    byte[] ivValue = iv;
                    int ivLength;
                    if (ivValue != null) ivLength = ((System.Array)ivValue).Length; else {
                        ivLength = 0;
                    }
                    setIV = ivLength > 0;
                } else setIV = false;
                uint cipherMode;
                // With an IV, the mode value comes from GetWin32CipherMode, and the IV is set on
                // the key before the mode. Example: mode 3 with a 16-byte iv sets the IV and then
                // mode value 4.
                if (setIV) {
                    handle = System.Runtime.InteropServices.GCHandle.Alloc(iv, System.Runtime.InteropServices.GCHandleType.Pinned);
                    try {
                        SBWinCrypt.__Global.CryptSetKeyParam(importedKey, SBCryptoProvWin32.__Global.eun, System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement<byte>(iv, 0), 0u);
                    } finally {
                        handle.Free();
                    }
                    cipherMode = GetWin32CipherMode(mode);
                    SBUtils.__Global.SetLength(ref modeParam, 4);
                    // Four-byte little-endian packing of the mode. Example: value 4 becomes the
                    // bytes 4, 0, 0, 0.
                    modeParam[0] = (byte)(cipherMode & 255u);
                    modeParam[1] = (byte)(cipherMode >> 8 & 255u);
                    modeParam[2] = (byte)(cipherMode >> 16 & 255u);
                    modeParam[3] = (byte)(cipherMode >> 24);
                    handle = System.Runtime.InteropServices.GCHandle.Alloc(modeParam, System.Runtime.InteropServices.GCHandleType.Pinned);
                    try {
                        SBWinCrypt.__Global.CryptSetKeyParam(importedKey, SBCryptoProvWin32.__Global.L, System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement<byte>(modeParam, 0), 0u);
                    } finally {
                        handle.Free();
                    }
                } else {
                    // Every case without an IV uses mode value 2, even where GetWin32CipherMode
                    // would give something else. Example: mode 2 with an empty iv gets 2 rather
                    // than 1, and mode 1 also gets 2.
                    cipherMode = 2u;
                    SBUtils.__Global.SetLength(ref modeParam, 4);
                    modeParam[0] = (byte)(cipherMode & 255u);
                    modeParam[1] = (byte)(cipherMode >> 8 & 255u);
                    modeParam[2] = (byte)(cipherMode >> 16 & 255u);
                    modeParam[3] = (byte)(cipherMode >> 24);
                    handle = System.Runtime.InteropServices.GCHandle.Alloc(modeParam, System.Runtime.InteropServices.GCHandleType.Pinned);
                    try {
                        SBWinCrypt.__Global.CryptSetKeyParam(importedKey, SBCryptoProvWin32.__Global.L, System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement<byte>(modeParam, 0), 0u);
                    } finally {
                        handle.Free();
                    }
                }
                // The handles are stored only after the import succeeded, so a throwing import
                // leaves keyHandle at the zero set above.
                keyHandle = importedKey;
                provHandle = prov;
                // prov belongs to the caller. With ownsProvHandle false, Reset, the import methods
                // and DestroyPrivateKeyContainer do not release it.
                ownsProvHandle = false;
            }
        }
        /// <summary>
        /// Opens a new container for a key being imported and makes its context this object's
        /// provHandle, releasing an owned previous context first. The name is the given one or
        /// "SBB" followed by the text form of 16 random bytes, so repeated imports get distinct
        /// containers; inMemory drops the name. Throws when the context cannot be acquired. On
        /// success it applies the PINs and records the provider type and name needed for later
        /// deletion.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void CreatePrivateKeyContainer(int provType, string provName, string name = "", bool inMemory = false) {
            byte[] random = null;
            // The condition reads provHandle != 0 && ownsProvHandle.
            if (!((System.IntPtr)provHandle != (nint)0) ? false : ownsProvHandle) {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "CreatePrivateKeyContainer", "Releasing context (10)");
                SBWinCrypt.__Global.CryptReleaseContext(provHandle, 0u);
            }
            int nameLength;
            if ((object)name != null) nameLength = name.Length; else {
                nameLength = 0;
            }
            if (nameLength != 0) containerName = name; else {
                SBUtils.__Global.SetLength(ref random, 16);
                int randomLength;
                if (random != null) randomLength = ((System.Array)random).Length; else {
                    randomLength = 0;
                }
                SBRandom.__Global.SBRndGenerate(random, 0, randomLength);
                containerName = "SBB" + SBUtils.__Global.BinaryToString(random);
            }
            // Flag 8 is always passed. inMemory adds the high flag bits and empties containerName,
            // which also keeps Reset and DestroyPrivateKeyContainer from later acting on a
            // container by name.
            uint flags = 8u;
            if (inMemory) {
                flags |= 4026531840u;
                containerName = "";
            }
            // Flag 32 is added when the provider options ask for the local machine account.
            // DestroyPrivateKeyContainer adds the same flag when it reopens the container.
            if (((object)FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FUseLocalMachineAccount) flags |= 32u;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "CreatePrivateKeyContainer", "Acquiring context (4), provider=" + provName + ", container=" + containerName);
            int provNameLength;
            if ((object)provName != null) provNameLength = provName.Length; else {
                provNameLength = 0;
            }
            string providerName;
            // An empty provider name becomes null, so CryptAcquireContext uses the default
            // provider for the type.
            if (provNameLength != 0) providerName = provName; else providerName = null;
            if (SBWinCrypt.__Global.CryptAcquireContext(ref provHandle, containerName, providerName, (uint)provType, flags) == 0u) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88266, "Failed to acquire provider context. Provider type: {0}, name: {1}.", provType, provName);
            // PINs are applied to the new context right away, before any key is imported into it.
            SetContainerPins(provHandle);
            containerProvType = provType;
            containerProvName = provName;
            containerCreated = true;
            // A newly created container counts as temporary until Persistentiate is called.
            persistent = false;
        }
        /// <summary>
        /// Releases the provider contexts this object holds. Then, if a container name is recorded,
        /// it acts on that container by name unless persistent is set. The names and
        /// containerCreated are cleared either way, so a persistent container is forgotten rather
        /// than removed. Reset and the import paths call it before a new container is made.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void DestroyPrivateKeyContainer() {
            nint deleteProv = default(nint);
            // Only an owned provHandle is released and zeroed; a borrowed one is left as it is for
            // its owner.
            if (!((System.IntPtr)provHandle != (nint)0) ? false : ownsProvHandle) {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "DestroyPrivateKeyContainer", "Releasing context (11)");
                SBWinCrypt.__Global.CryptReleaseContext(provHandle, 0u);
                provHandle = 0;
            }
            if ((System.IntPtr)cachedProvHandle != (nint)0) {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "DestroyPrivateKeyContainer", "Releasing context (12)");
                SBWinCrypt.__Global.CryptReleaseContext(cachedProvHandle, 0u);
                cachedProvHandle = 0;
            }
            if ((System.IntPtr)extraProvHandle != (nint)0) {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "DestroyPrivateKeyContainer", "Releasing context (13)");
                SBWinCrypt.__Global.CryptReleaseContext(extraProvHandle, 0u);
                extraProvHandle = 0;
            }
            // The cached key spec goes with the cached context released above.
            cachedKeySpec = 0u;
            uint machineFlag;
            if (((object)FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).UseLocalMachineAccount) machineFlag = 32u; else machineFlag = 0u;
            string name = containerName;
            int nameLength;
            if ((object)name != null) nameLength = name.Length; else {
                nameLength = 0;
            }
            if (nameLength != 0) {
                // This acquire, with flag 16 plus the machine flag, is the step that acts on the
                // named container. It reuses the provider type and name stored at creation, and
                // the local handle is not kept.
                if (!persistent) SBWinCrypt.__Global.CryptAcquireContext(ref deleteProv, containerName, containerProvName, (uint)containerProvType, 16u | machineFlag);
                containerName = "";
                containerProvName = "";
                containerCreated = false;
            }
        }
        /// <summary>
        /// Rebuilds the CryptoAPI key from dsaP, dsaQ, dsaG and dsaY once all four have bytes.
        /// SetKeyProp calls it after each DSA component, so the first three calls do nothing and
        /// the fourth does the import. It then drops the current key, context and created
        /// container, picks a provider for algorithm 29698, builds a public-key blob, creates a
        /// container and imports the blob. Throws when no provider fits, the blob cannot be written
        /// or the import fails. The scratch blob is released in every case.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void UpdateDSAPublicKey() {
            byte[] blob = null;
            nint importedKey = default(nint);
            try {
                byte[] p = dsaP;
                int pLength;
                if (p != null) pLength = ((System.Array)p).Length; else {
                    pLength = 0;
                }
                bool hasPQ;
                // The checks are chained: each component is looked at only when the ones before it
                // have bytes, so complete is true exactly when P, Q, G and Y are all non-empty.
                if (pLength > 0) {
                    byte[] q = dsaQ;
                    int qLength;
                    if (q != null) qLength = ((System.Array)q).Length; else {
                        qLength = 0;
                    }
                    hasPQ = qLength > 0;
                } else hasPQ = false;
                bool hasPQG;
                if (hasPQ) {
                    byte[] g = dsaG;
                    int gLength;
                    if (g != null) gLength = ((System.Array)g).Length; else {
                        gLength = 0;
                    }
                    hasPQG = gLength > 0;
                } else hasPQG = false;
                bool complete;
                if (hasPQG) {
                    byte[] y = dsaY;
                    int yLength;
                    if (y != null) yLength = ((System.Array)y).Length; else {
                        yLength = 0;
                    }
                    complete = yLength > 0;
                } else complete = false;
                if (complete) {
                    if ((System.IntPtr)keyHandle != (nint)0) {
                        SBWinCrypt.__Global.CryptDestroyKey(keyHandle);
                        keyHandle = 0;
                    }
                    // The context is released only if owned, but provHandle is zeroed either way,
                    // so a borrowed context is dropped from this object without being closed.
                    if (!((System.IntPtr)provHandle != (nint)0) ? false : ownsProvHandle) {
                        SBWinCrypt.__Global.CryptReleaseContext(provHandle, 0u);
                        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "UpdateDSAPublicKey", "Releasing context (8)");
                    }
                    provHandle = 0;
                    bool destroyContainer;
                    if (containerCreated) {
                        string name = containerName;
                        int nameLength;
                        if ((object)name != null) nameLength = name.Length; else {
                            nameLength = 0;
                        }
                        destroyContainer = nameLength > 0;
                    } else destroyContainer = false;
                    // The old container is handled before the new one is made, because
                    // CreatePrivateKeyContainer overwrites containerName.
                    if (destroyContainer) DestroyPrivateKeyContainer();
                    bool found = false;
                    vQN info = null;
                    // The loop visits index 0 to Count - 1: inside the guard lastIndex is raised
                    // to Count, and the do-while stops when index reaches it. Example: with 3
                    // entries lastIndex goes from 2 to 3, so indexes 0, 1 and 2 are tried. With no
                    // entries the loop is skipped and found stays false.
                    int lastIndex = ((object)FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).FProviderInfos.Count - 1;
                    int index = 0;
                    if (index <= lastIndex) {
                        lastIndex++;
                        do {
                            info = ((object)FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).FProviderInfos[index] as vQN;
                            // In FIPS mode, entries whose eus is false are skipped. The first
                            // remaining entry for which A returns true for algorithm 29698 is
                            // used.
                            if (!((object)FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FFIPSMode ? false : !info.eus) {
                            } else if (info.A(29698, 0, 0, ((object)FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FFIPSMode)) {
                                found = true;
                                break;
                            }
                            index++;
                        } while (index != lastIndex);
                    }
                    // Without a match the method throws after the old key, context and container
                    // are already gone, leaving this object with no CryptoAPI key.
                    if (!found) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", 29698);
                    int blobSize = 0;
                    SBUtils.__Global.SetLength(ref blob, 0);
                    // Size pass: writing into an empty blob reports the needed length. The second
                    // call writes into a blob of that size, and its result decides validity.
                    SBMSKeyBlob.__Global.WriteMSDSSPublicKeyBlob(dsaP, dsaQ, dsaG, dsaY, ref blob, 0, ref blobSize);
                    SBUtils.__Global.SetLength(ref blob, blobSize);
                    if (!SBMSKeyBlob.__Global.WriteMSDSSPublicKeyBlob(dsaP, dsaQ, dsaG, dsaY, ref blob, 0, ref blobSize)) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                    SBUtils.__Global.SetLength(ref blob, blobSize);
                    string providerProp = providerNameProp;
                    int providerPropLength;
                    if ((object)providerProp != null) providerPropLength = providerProp.Length; else {
                        providerPropLength = 0;
                    }
                    string providerName;
                    // A non-empty providerNameProp wins over the chosen entry's name; the entry's
                    // provider type is still used.
                    if (providerPropLength > 0) providerName = providerNameProp; else providerName = info.euq;
                    // containerNameProp may be empty, in which case CreatePrivateKeyContainer
                    // picks a random name. FStorePublicKeysInMemoryContainers requests an
                    // in-memory container instead.
                    CreatePrivateKeyContainer(info.m, providerName, containerNameProp, ((object)FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FStorePublicKeysInMemoryContainers);
                    System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(blob, System.Runtime.InteropServices.GCHandleType.Pinned);
                    uint importResult;
                    try {
                        nint blobPtr = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement<byte>(blob, 0);
                        int blobLength;
                        if (blob != null) blobLength = ((System.Array)blob).Length; else {
                            blobLength = 0;
                        }
                        importResult = SBWinCrypt.__Global.CryptImportKey(provHandle, blobPtr, (uint)blobLength, 0, 0u, ref importedKey);
                    } finally {
                        handle.Free();
                    }
                    if (importResult == 0u) {
                        int error = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                        throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88265, error, "Win32 error: {0}", error);
                    }
                    keyHandle = importedKey;
                    // The new context was opened here, so this object owns it. The secret flags go
                    // false because only public material was imported.
                    ownsProvHandle = true;
                    secretImported = false;
                    secretGenerated = false;
                }
            } finally {
                SBUtils.__Global.ReleaseArray(ref blob);
            }
        }
        /// <summary>
        /// Reads FCacheKeyContexts from the options, but only when the provider is a
        /// TElWin32CryptoProvider; any other provider means no caching.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal bool GetCacheKeyContexts() {
            if ((object)FCryptoProvider is SBCryptoProvWin32.TElWin32CryptoProvider) return ((object)((object)FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FCacheKeyContexts;
            return false;
        }
        /// <summary>
        /// Returns the FProviderInfos entry to use for an RSA key of keyBits bits. This is the
        /// given entry unless the key is longer than 1024 bits, enhanced selection is enabled, and
        /// the entry is of type 1 with the base provider's name. In that case, depending on the
        /// options and the running OS, the first type-1 entry carrying the enhanced provider's name
        /// is returned instead, if the list has one.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal vQN SelectEnhancedProvider(vQN info, int keyBits) {
            vQN result = info;
            // All of these must hold: keyBits > 1024; FForceEnhancedCSPForLongKeys or
            // FAutoSelectEnhancedCSP; FUseEnhancedCSP; and the entry matches on both type and
            // name. Example: a 1024-bit key never switches, while a 2048-bit key may.
            if (keyBits > 1024 && (!((object)FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FForceEnhancedCSPForLongKeys ? ((object)FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FAutoSelectEnhancedCSP : true) && ((object)FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FUseEnhancedCSP) if (info.m == 1 ? info.euq == "Microsoft Base Cryptographic Provider v1.0" : false) {
                bool useEnhanced = false;
                // FAutoSelectEnhancedCSP takes precedence: when it is set, only the OS check
                // counts, even if FForceEnhancedCSPForLongKeys is set as well. The switch happens
                // on major version 6 or later, or on 5.1 when the service-pack string contains
                // "Service Pack 3". Example: 5.1 reporting "Service Pack 2" keeps the base entry.
                if (((object)FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FAutoSelectEnhancedCSP) {
                    uint minor = 0u;
                    bool servicePack3 = false;
                    useEnhanced = false;
                    uint major = (uint)System.Environment.OSVersion.Version.Major;
                    minor = (uint)System.Environment.OSVersion.Version.Minor;
                    servicePack3 = System.Environment.OSVersion.ServicePack.Contains("Service Pack 3");
                    if (major >= 6u) useEnhanced = true;
                    if (!(major == 5u && minor == 1u) ? false : servicePack3) useEnhanced = true;
                } else if (((object)FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FForceEnhancedCSPForLongKeys) useEnhanced = true;
                if (useEnhanced) {
                    // Same 0 to Count - 1 loop as in the import methods. Without a matching entry,
                    // result stays the entry that was passed in.
                    int lastIndex = ((object)FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).FProviderInfos.Count - 1;
                    int index = 0;
                    if (index <= lastIndex) {
                        lastIndex++;
                        do {
                            vQN candidate = ((object)FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).FProviderInfos[index] as vQN;
                            if (candidate.m == 1 ? candidate.euq == "Microsoft Enhanced Cryptographic Provider v1.0" : false) {
                                result = candidate;
                                break;
                            }
                            index++;
                        } while (index != lastIndex);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Runs Reset and frees the EC domain parameters, once only. finalized is set in a finally
        /// block, so a Reset that throws is not retried by a later Dispose.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void ReleaseResources() {
            if (!finalized) {
                try {
                    Reset();
                    object domainParams = ecDomainParams;
                    // FreeAndNil takes an object reference, so the field goes through a local and
                    // is written back, leaving ecDomainParams null.
                    SBUtils.__Global.FreeAndNil(ref domainParams);
                    ecDomainParams = (SBECCommon.TElECDomainParameters)domainParams;
                } finally {
                    finalized = true;
                }
            }
        }
        /// <summary>
        /// Applies the stored PINs to a context: the key-exchange PIN as parameter 32 and the
        /// signature PIN as parameter 33, each only when it has bytes.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void SetContainerPins(nint prov) {
            byte[] exchangePin = keyExchangePin;
            int exchangePinLength;
            if (exchangePin != null) exchangePinLength = ((System.Array)exchangePin).Length; else {
                exchangePinLength = 0;
            }
            if (exchangePinLength > 0) SetProvPin(prov, 32u, keyExchangePin);
            byte[] sigPin = signaturePin;
            int sigPinLength;
            if (sigPin != null) sigPinLength = ((System.Array)sigPin).Length; else {
                sigPinLength = 0;
            }
            if (sigPinLength > 0) SetProvPin(prov, 33u, signaturePin);
        }
        /// <summary>
        /// Both handles must be non-zero: a provider handle alone is treated as a CryptoAPI
        /// context, and the CNG key marks it as a CNG storage provider.
        /// </summary>
        protected internal bool IsCNGProvHandle() => (System.IntPtr)provHandle != (nint)0 && (System.IntPtr)cngKeyHandle != (nint)0;
        /// <summary>
        /// The same test applied to the cached pair.
        /// </summary>
        protected internal bool IsCachedCNGHandle() => (System.IntPtr)cachedProvHandle != (nint)0 && (System.IntPtr)cachedCngKeyHandle != (nint)0;
        /// <summary>
        /// For algorithms where b(algorithm) holds, the key counts as public only when both point
        /// coordinates are set or a CNG key handle exists. For every other algorithm it reports
        /// true.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal override bool GetIsPublic() {
            if (SBCryptoProvWin32.__Global.b(algorithm)) return !ecPublicSet ? (System.IntPtr)cngKeyHandle != (nint)0 : true; else return true;
        }
        /// <summary>
        /// With a certificate context, opens a fresh context through K (silent, and outside the
        /// cache). It reports whether a user key exists under spec 2 or 1 or, for CNG, that a key
        /// handle came back; everything opened here is closed again. Without a certificate, a
        /// container key counts as secret when it was imported or generated as secret. A bare CNG
        /// key counts as secret when its "Key Usage" property has bit 1 or bit 2 set. Any other key
        /// is not secret.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal override bool GetIsSecret() {
            nint userKey = default(nint);
            uint propSize = 0u;
            byte[] usage = null;
            nint prov, cngKey;
            bool found, result;
            if ((System.IntPtr)certContext != (nint)0) {
                prov = 0;
                cngKey = 0;
                if (K(ref prov, ref cngKey, true)) {
                    if ((System.IntPtr)prov != (nint)0) {
                        if ((System.IntPtr)cngKey == (nint)0) {
                            try {
                                // Spec 2 is tried first and 1 only if 2 fails. A key that is found
                                // is destroyed at once, because only its existence matters here.
                                found = SBWinCrypt.__Global.CryptGetUserKey(prov, 2u, ref userKey) == 0u ? !(SBWinCrypt.__Global.CryptGetUserKey(prov, 1u, ref userKey) == 0u) : true;
                                result = found;
                                if (result) SBWinCrypt.__Global.CryptDestroyKey(userKey);
                            } finally {
                                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "GetIsSecret", "Releasing context (1)");
                                SBWinCrypt.__Global.CryptReleaseContext(prov, 0u);
                            }
                        } else {
                            // A CNG result counts as secret without further checks. The key and
                            // storage provider opened for this call are both freed.
                            result = true;
                            SBWinCrypt.__Global.NCryptFreeObject(cngKey);
                            SBCryptoProvWin32.__Global.j().FreeCNGStorageProvider(prov);
                        }
                    } else result = true;
                } else result = false;
            } else {
                bool hasContainerKey;
                if ((System.IntPtr)keyHandle != (nint)0) {
                    string name = containerName;
                    int nameLength;
                    if ((object)name != null) nameLength = name.Length; else {
                        nameLength = 0;
                    }
                    hasContainerKey = nameLength > 0;
                } else hasContainerKey = false;
                // keyHandle together with a non-empty containerName marks a key imported into a
                // created container; for such a key only the two secret flags count.
                if (hasContainerKey) result = !secretImported ? secretGenerated : true; else if ((System.IntPtr)cngKeyHandle != (nint)0) {
                    result = false;
                    uint keyUsage = 0u;
                    SBUtils.__Global.SetLength(ref usage, 4);
                    System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(usage, System.Runtime.InteropServices.GCHandleType.Pinned);
                    nint usagePtr;
                    int status;
                    try {
                        usagePtr = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement<byte>(usage, 0);
                        // The property is read into a pinned 4-byte array. A non-zero status
                        // leaves the result false, whatever the array holds.
                        status = (int)SBWinCrypt.__Global.NCryptGetProperty(cngKeyHandle, "Key Usage", usagePtr, 4u, ref propSize, 0u);
                    } finally {
                        handle.Free();
                    }
                    keyUsage = SBUtils.__Global.GetDWordLEFromByteArray(usage, 0);
                    if (status == 0) {
                        // Example: a usage of 1 or 3 gives true; a usage of 4 alone gives false.
                        if ((keyUsage & 2u) == 2u || (keyUsage & 1u) == 1u) result = true;
                    }
                } else result = false;
            }
            return result;
        }
        /// <summary>
        /// A non-empty secretKeyBlob means the private key is already at hand. Otherwise a
        /// check-only export through the certificate decides, and that gives false without a
        /// certificate context.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal override bool GetIsExportable() {
            byte[] blob = secretKeyBlob;
            int blobLength;
            if (blob != null) blobLength = ((System.Array)blob).Length; else {
                blobLength = 0;
            }
            if (blobLength > 0) return true; else return LoadPrivateKeyFromCertificate(true);
        }
        [System.Security.SecuritySafeCritical]
        protected internal override bool GetIsPersistent() => true;
        [System.Security.SecuritySafeCritical]
        protected internal override bool GetIsValid() => true;
        [System.Security.SecuritySafeCritical]
        protected internal override int GetAlgorithm() => algorithm;
        [System.Security.SecuritySafeCritical]
        protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer() => null;
        /// <summary>
        /// This class keeps no mode: both the getter and the setter throw.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal override int GetMode() => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");
        [System.Security.SecuritySafeCritical]
        protected internal override void SetMode(int value) => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");
        [System.Security.SecuritySafeCritical]
        protected internal override byte[] GetIV() => iv;
        /// <summary>
        /// When a CryptoAPI key exists and value has at least 8 bytes, the IV is also set on that
        /// key; shorter values are only stored. Either way value is kept through CloneArray.
        /// Example: a 4-byte value is stored only, while a 16-byte value is also sent to the key.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal override void SetIV(byte[] value) {
            if ((System.IntPtr)keyHandle != (nint)0) {
                int valueLength;
                if (value != null) valueLength = ((System.Array)value).Length; else {
                    valueLength = 0;
                }
                if (valueLength >= 8) {
                    System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(value, System.Runtime.InteropServices.GCHandleType.Pinned);
                    try {
                        SBWinCrypt.__Global.CryptSetKeyParam(keyHandle, SBCryptoProvWin32.__Global.eun, System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement<byte>(value, 0), 0u);
                    } finally {
                        handle.Free();
                    }
                }
            }
            iv = SBUtils.__Global.CloneArray(value);
        }
        [System.Security.SecuritySafeCritical]
        protected internal override byte[] GetValue() => keyValue;
        [System.Security.SecuritySafeCritical]
        protected internal override void SetValue(byte[] value) => keyValue = SBUtils.__Global.CloneArray(value);
        /// <summary>
        /// Sends pin to CryptSetProvParam as a zero-terminated byte string: the bytes are copied
        /// into an array one byte longer whose last byte is 0. Example: a 4-byte PIN goes out as 5
        /// bytes ending in 0, and a null PIN as a single 0 byte. The array is pinned only for the
        /// duration of the call.
        /// </summary>
        [System.Security.SecurityCritical]
        protected internal void SetProvPin(nint prov, uint param, byte[] pin) {
            byte[] pinZ = null;
            int pinLength;
            if (pin != null) pinLength = ((System.Array)pin).Length; else {
                pinLength = 0;
            }
            SBUtils.__Global.SetLength(ref pinZ, pinLength + 1);
            SBUtils.__Global.SBMove(pin, 0, pinZ, 0, pinLength);
            int pinZLength;
            if (pinZ != null) pinZLength = ((System.Array)pinZ).Length; else {
                pinZLength = 0;
            }
            pinZ[pinZLength - 1] = 0;
            System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(pinZ, System.Runtime.InteropServices.GCHandleType.Pinned);
            try {
                SBWinCrypt.__Global.CryptSetProvParam(prov, param, System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement<byte>(pinZ, 0), 0u);
            } finally {
                handle.Free();
            }
        }
        /// <summary>
        /// Releases resources only on an explicit dispose, and only when neither the base disposal
        /// nor ReleaseResources has already run. base.Dispose runs even if releasing throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                try {
                    if (FDisposed ? false : !finalized) ReleaseResources();
                } finally {
                    base.Dispose(disposing);
                }
            }
        }
        /// <summary>
        /// No handle string is produced; callers get null.
        /// </summary>
        protected internal override string GetKeyHandle() {
            string handle = default;
            return handle;
        }
        /// <summary>
        /// ecDomainParams must exist before Reset runs, because Reset calls its Reset method. Reset
        /// then sets the remaining fields, including algorithm 32767. ownsProvHandle starts true,
        /// and Reset does not change it, so a context opened later is released by default.
        /// </summary>
        public Win32CryptoKey(SBCryptoProv.TElCustomCryptoProvider provider) : base(provider) {
            certContext = 0;
            keyHandle = 0;
            provHandle = 0;
            ownsProvHandle = true;
            containerCreated = false;
            cachedProvHandle = 0;
            extraProvHandle = 0;
            cachedKeySpec = 0u;
            cachedCngKeyHandle = 0;
            cngKeyHandle = 0;
            finalized = false;
            ecDomainParams = new SBECCommon.TElECDomainParameters();
            Reset();
        }
        /// <summary>
        /// Returns the key to its empty state. It frees the certificate context, destroys the key
        /// handle, releases owned and cached contexts and CNG handles, and removes a created
        /// temporary container. It also empties names, blobs, PINs, EC coordinates and parameter
        /// sets. Left untouched are ownsProvHandle, the RSA and DSA components, keyValue, iv, ecQ,
        /// the point flags and hashAlgorithm.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void Reset() {
            if ((System.IntPtr)certContext != (nint)0) {
                SBWinCrypt.__Global.CertFreeCertificateContext(certContext);
                certContext = 0;
            }
            // The key is destroyed before its provider context is released.
            if ((System.IntPtr)keyHandle != (nint)0) {
                SBWinCrypt.__Global.CryptDestroyKey(keyHandle);
                keyHandle = 0;
            }
            // An unowned context is not released, but provHandle is still zeroed, so this object
            // stops using it.
            if ((System.IntPtr)provHandle != (nint)0) {
                if (ownsProvHandle) {
                    if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "Reset", "Releasing context (3)");
                    // IsCNGProvHandle reads cngKeyHandle, so it has to be evaluated here, before
                    // cngKeyHandle is freed and zeroed below. In the other order, a CNG provider
                    // would be sent to CryptReleaseContext.
                    if (IsCNGProvHandle()) SBCryptoProvWin32.__Global.j().FreeCNGStorageProvider(provHandle); else SBWinCrypt.__Global.CryptReleaseContext(provHandle, 0u);
                }
                provHandle = 0;
            }
            if ((System.IntPtr)cngKeyHandle != (nint)0) {
                SBWinCrypt.__Global.NCryptFreeObject(cngKeyHandle);
                cngKeyHandle = 0;
            }
            if ((System.IntPtr)cachedProvHandle != (nint)0) {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "Reset", "Releasing context (4)");
                // The same ordering holds for the cached pair: IsCachedCNGHandle runs before
                // cachedCngKeyHandle is freed.
                if (IsCachedCNGHandle()) SBCryptoProvWin32.__Global.j().FreeCNGStorageProvider(cachedProvHandle); else SBWinCrypt.__Global.CryptReleaseContext(cachedProvHandle, 0u);
                cachedProvHandle = 0;
            }
            if ((System.IntPtr)cachedCngKeyHandle != (nint)0) {
                SBWinCrypt.__Global.NCryptFreeObject(cachedCngKeyHandle);
                cachedCngKeyHandle = 0;
            }
            if ((System.IntPtr)extraProvHandle != (nint)0) {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "Reset", "Releasing context (5)");
                SBWinCrypt.__Global.CryptReleaseContext(extraProvHandle, 0u);
                extraProvHandle = 0;
            }
            cachedKeySpec = 0u;
            bool destroyContainer;
            if (containerCreated) {
                string name = containerName;
                int nameLength;
                if ((object)name != null) nameLength = name.Length; else {
                    nameLength = 0;
                }
                destroyContainer = nameLength > 0;
            } else destroyContainer = false;
            // By this point every provider context field is zero, so DestroyPrivateKeyContainer
            // only handles the named container, and only when persistent is false. persistent is
            // cleared only further down, so a persisted container survives Reset.
            if (destroyContainer) DestroyPrivateKeyContainer();
            containerName = "";
            containerNameProp = "";
            providerNameProp = "";
            SBUtils.__Global.SetLength(ref secretKeyBlob, 0);
            SBUtils.__Global.SetLength(ref publicKeyBlob, 0);
            rawRSAKey = false;
            algorithm = 32767;
            certContext = 0;
            keyHandle = 0;
            provHandle = 0;
            secretImported = false;
            secretGenerated = false;
            persistent = false;
            SBUtils.__Global.SetLength(ref keyExchangePin, 0);
            SBUtils.__Global.SetLength(ref signaturePin, 0);
            ecDomainParams.Reset();
            ecPublicSet = false;
            ecSecretSet = false;
            SBUtils.__Global.SetLength(ref ecQX, 0);
            SBUtils.__Global.SetLength(ref ecQY, 0);
            SBUtils.__Global.SetLength(ref ecD, 0);
            SBUtils.__Global.SetLength(ref gostParamSet, 0);
            SBUtils.__Global.SetLength(ref gostDigestParamSet, 0);
            SBUtils.__Global.SetLength(ref gostEncryptionParamSet, 0);
            SBUtils.__Global.SetLength(ref strLabel, 0);
            saltSize = 20;
        }
        /// <summary>
        /// For symmetric algorithms, replaces the key with bits &gt;&gt; 3 random bytes: 128 gives
        /// 16 bytes, and 130 also gives 16. Reset runs first, and the algorithm is saved around it
        /// because Reset overwrites it. Algorithm 29697 goes to b; any other algorithm throws.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void Generate(int bits, SBCryptoProv.TElCPParameters parameters = null, SBTypes.TSBProgressFunc progressFunc = null, object data = null) {
            if (SBConstants.__Global.IsSymmetricKeyAlgorithm(algorithm)) {
                int savedAlgorithm = algorithm;
                Reset();
                algorithm = savedAlgorithm;
                SBUtils.__Global.SetLength(ref keyValue, bits >> 3);
                byte[] value = keyValue;
                int valueLength;
                if (value != null) valueLength = ((System.Array)value).Length; else {
                    valueLength = 0;
                }
                SBRandom.__Global.SBRndGenerate(value, 0, valueLength);
            } else if (algorithm == 29697) b(bits, parameters); else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");
        }
        /// <summary>
        /// Changing the algorithm of an existing key is always refused.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void ChangeAlgorithm(int newAlgorithm) => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");
        /// <summary>
        /// Takes count bytes from buffer at startIndex as the new publicKeyBlob, then drops the
        /// current key, owned context and created container and clears the secret flags. It then
        /// builds a key from the bytes: a CryptoAPI key for algorithm 29697, or the EC point
        /// through SetKeyProp when b(algorithm) holds. ParsePublicKeyBlob runs last, so rsaModulus
        /// and rsaPublicExponent end up as it decodes them under rawRSAKey, replacing what
        /// ImportRSAPublicKey stored.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void ImportPublic(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null) {
            SBUtils.__Global.SetLength(ref publicKeyBlob, count);
            byte[] blob = publicKeyBlob;
            int blobLength;
            if (blob != null) blobLength = ((System.Array)blob).Length; else {
                blobLength = 0;
            }
            // The copy length is the new blob's length, which equals count.
            SBUtils.__Global.SBMove(buffer, startIndex, publicKeyBlob, 0, blobLength);
            if ((System.IntPtr)keyHandle != (nint)0) {
                // The key is destroyed before its context is released, as in Reset.
                SBWinCrypt.__Global.CryptDestroyKey(keyHandle);
                keyHandle = 0;
            }
            if (!((System.IntPtr)provHandle != (nint)0) ? false : ownsProvHandle) {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "ImportPublic", "Releasing context (6)");
                SBWinCrypt.__Global.CryptReleaseContext(provHandle, 0u);
            }
            provHandle = 0;
            bool destroyContainer;
            if (containerCreated) {
                string name = containerName;
                int nameLength;
                if ((object)name != null) nameLength = name.Length; else {
                    nameLength = 0;
                }
                destroyContainer = nameLength > 0;
            } else destroyContainer = false;
            if (destroyContainer) DestroyPrivateKeyContainer();
            secretImported = false;
            secretGenerated = false;
            // The RSA import reads the caller's buffer again rather than publicKeyBlob; both hold
            // the same bytes.
            if (algorithm == 29697) ImportRSAPublicKey(buffer, startIndex, count); else if (SBCryptoProvWin32.__Global.b(algorithm)) SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, publicKeyBlob);
            ParsePublicKeyBlob();
        }
        /// <summary>
        /// For symmetric algorithms, InternalImportPublic decodes the buffer into an algorithm, a
        /// key value and an IV, which are applied through SetValue and SetIV. For other algorithms
        /// the raw bytes become secretKeyBlob, and the current key, owned context and created
        /// container are dropped. RSA and DSA keys are then imported into a new container.
        /// secretImported is set even for algorithms that only store the bytes. The local value and
        /// IV arrays are released in every case.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void ImportSecret(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null) {
            int importedAlgorithm = 0;
            byte[] value = null;
            byte[] importedIV = null;
            try {
                if (SBConstants.__Global.IsSymmetricKeyAlgorithm(algorithm)) {
                    InternalImportPublic(buffer, startIndex, count, ref importedAlgorithm, ref value, ref importedIV);
                    // The algorithm code decoded from the buffer replaces the current one.
                    algorithm = importedAlgorithm;
                    SetValue(value);
                    // SetIV applies the IV only to a keyHandle that already exists; this path
                    // creates none.
                    SetIV(importedIV);
                } else {
                    SBUtils.__Global.SetLength(ref secretKeyBlob, count);
                    byte[] blob = secretKeyBlob;
                    int blobLength;
                    if (blob != null) blobLength = ((System.Array)blob).Length; else {
                        blobLength = 0;
                    }
                    SBUtils.__Global.SBMove(buffer, startIndex, secretKeyBlob, 0, blobLength);
                    if ((System.IntPtr)keyHandle != (nint)0) {
                        SBWinCrypt.__Global.CryptDestroyKey(keyHandle);
                        keyHandle = 0;
                    }
                    if (!((System.IntPtr)provHandle != (nint)0) ? false : ownsProvHandle) {
                        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "ImportSecret", "Releasing context (7)");
                        SBWinCrypt.__Global.CryptReleaseContext(provHandle, 0u);
                    }
                    provHandle = 0;
                    bool destroyContainer;
                    if (containerCreated) {
                        string name = containerName;
                        int nameLength;
                        if ((object)name != null) nameLength = name.Length; else {
                            nameLength = 0;
                        }
                        destroyContainer = nameLength > 0;
                    } else destroyContainer = false;
                    if (destroyContainer) DestroyPrivateKeyContainer();
                    // The RSA import creates its own container, and neither the exportable nor the
                    // user-protected flag is requested.
                    if (algorithm == 29697) ImportRSAPrivateKey(buffer, startIndex, count, false, false, false); else if (algorithm == 29698) ImportDSAPrivateKey(buffer, startIndex, count);
                    secretImported = true;
                }
            } finally {
                SBUtils.__Global.ReleaseArrays(ref value, ref importedIV);
            }
        }
        /// <summary>
        /// For symmetric algorithms, InternalExportPublic encodes the algorithm, value and IV.
        /// Otherwise publicKeyBlob is handed out under a size-query protocol. A size of 0 or a null
        /// buffer just returns the needed length in size. A large enough size receives the bytes at
        /// startIndex, and size becomes the length. A smaller size throws. Example: a 140-byte blob
        /// with size 100 throws; with size 200 it copies 140 bytes and sets size to 140.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void ExportPublic(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null) {
            if (SBConstants.__Global.IsSymmetricKeyAlgorithm(algorithm)) InternalExportPublic(algorithm, keyValue, iv, ref buffer, startIndex, ref size); else if (size != 0 ? buffer == null : true) {
                byte[] blob = publicKeyBlob;
                int blobLength;
                if (blob != null) blobLength = ((System.Array)blob).Length; else {
                    blobLength = 0;
                }
                size = blobLength;
            } else {
                byte[] blob = publicKeyBlob;
                int blobLength;
                if (blob != null) blobLength = ((System.Array)blob).Length; else {
                    blobLength = 0;
                }
                if (!(size < blobLength)) {
                    size = blobLength;
                    SBUtils.__Global.SBMove(publicKeyBlob, 0, buffer, startIndex, size);
                } else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88080, "Buffer too small");
            }
        }
        /// <summary>
        /// Applies the same size-query protocol as ExportPublic to secretKeyBlob. If that blob is
        /// still empty, it first tries to load the private key from the certificate. A key that is
        /// not exportable reports size 0 instead of throwing.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void ExportSecret(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null) {
            if (IsExportable) {
                byte[] blob = secretKeyBlob;
                int blobLength;
                if (blob != null) blobLength = ((System.Array)blob).Length; else {
                    blobLength = 0;
                }
                // The load result is not used directly: when nothing was loaded, the blob stays
                // empty and size comes out as 0.
                if (blobLength == 0) LoadPrivateKeyFromCertificate(false);
                if (size != 0 ? buffer == null : true) {
                    byte[] loaded = secretKeyBlob;
                    int loadedLength;
                    if (loaded != null) loadedLength = ((System.Array)loaded).Length; else {
                        loadedLength = 0;
                    }
                    size = loadedLength;
                } else {
                    byte[] loaded = secretKeyBlob;
                    int loadedLength;
                    if (loaded != null) loadedLength = ((System.Array)loaded).Length; else {
                        loadedLength = 0;
                    }
                    if (!(size < loadedLength)) {
                        size = loadedLength;
                        SBUtils.__Global.SBMove(secretKeyBlob, 0, buffer, startIndex, size);
                    } else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88080, "Buffer too small");
                }
            } else size = 0;
        }
        /// <summary>
        /// Decodes an RSA private key from buffer, builds a private-key blob from the same bytes
        /// and imports it. By default the import goes into a new container chosen for the key size;
        /// with useExistingContainer it goes into the current provHandle. exportable and
        /// userProtected add flag bits 1 and 2 to the import. The modulus and public exponent are
        /// kept for Equals. Every decoded component and the blob are released when the method ends,
        /// even on a throw.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public void ImportRSAPrivateKey(byte[] buffer, int startIndex, int count, bool useExistingContainer = false, bool userProtected = false, bool exportable = false) {
            byte[] modulus = null;
            byte[] publicExponent = null;
            byte[] privateExponent = null;
            byte[] prime1 = null;
            byte[] prime2 = null;
            byte[] exponent1 = null;
            byte[] exponent2 = null;
            byte[] coefficient = null;
            int publicExponentSize = 0;
            int privateExponentSize = 0;
            int prime1Size = 0;
            int prime2Size = 0;
            int exponent1Size = 0;
            int exponent2Size = 0;
            int coefficientSize = 0;
            byte[] blob = null;
            nint importedKey = default(nint);
            try {
                int modulusSize = 0;
                // The first decode only fills the sizes of the eight components. The arrays are
                // then sized, and the second decode, whose result is checked, fills them.
                SBRSA.__Global.DecodePrivateKey(SBUtils.__Global.CloneArray(buffer, startIndex, count), ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref prime1, ref prime1Size, ref prime2, ref prime2Size, ref exponent1, ref exponent1Size, ref exponent2, ref exponent2Size, ref coefficient, ref coefficientSize);
                SBUtils.__Global.SetLength(ref modulus, modulusSize);
                SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
                SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
                SBUtils.__Global.SetLength(ref prime1, prime1Size);
                SBUtils.__Global.SetLength(ref prime2, prime2Size);
                SBUtils.__Global.SetLength(ref exponent1, exponent1Size);
                SBUtils.__Global.SetLength(ref exponent2, exponent2Size);
                SBUtils.__Global.SetLength(ref coefficient, coefficientSize);
                if (!SBRSA.__Global.DecodePrivateKey(SBUtils.__Global.CloneArray(buffer, startIndex, count), ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref prime1, ref prime1Size, ref prime2, ref prime2Size, ref exponent1, ref exponent1Size, ref exponent2, ref exponent2Size, ref coefficient, ref coefficientSize)) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                SBUtils.__Global.SetLength(ref modulus, modulusSize);
                SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
                int modulusLength;
                if (modulus != null) modulusLength = ((System.Array)modulus).Length; else {
                    modulusLength = 0;
                }
                // The modulus bit length is used only to decide on the enhanced provider.
                int keyBits = SBUtils.__Global.BufferBitCount(modulus, 0, modulusLength);
                bool found;
                vQN info;
                int lastIndex, index;
                // With useExistingContainer, the caller must already have a usable provHandle. No
                // container is created, and ownsProvHandle keeps its current value.
                if (!useExistingContainer) {
                    found = false;
                    info = null;
                    lastIndex = ((object)FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).FProviderInfos.Count - 1;
                    index = 0;
                    if (index <= lastIndex) {
                        lastIndex++;
                        do {
                            info = ((object)FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).FProviderInfos[index] as vQN;
                            if (!((object)FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FFIPSMode ? false : !info.eus) {
                            } else if (info.A(29697, 0, 0, ((object)FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FFIPSMode)) {
                                found = true;
                                break;
                            }
                            index++;
                        } while (index != lastIndex);
                    }
                    if (!found) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", 29697);
                    info = SelectEnhancedProvider(info, keyBits);
                    // An empty name gets the container a random name, and a private key is never
                    // placed in an in-memory container.
                    CreatePrivateKeyContainer(info.m, info.euq, "", false);
                }
                int blobSize = 0;
                SBUtils.__Global.SetLength(ref blob, 0);
                // WriteMSKeyBlob receives the original encoded key, not the decoded parts. Its
                // last argument is 1 here and 2 in ImportDSAPrivateKey.
                SBMSKeyBlob.__Global.WriteMSKeyBlob(SBUtils.__Global.CloneArray(buffer, startIndex, count), ref blob, ref blobSize, 1);
                SBUtils.__Global.SetLength(ref blob, blobSize);
                if (!SBMSKeyBlob.__Global.WriteMSKeyBlob(SBUtils.__Global.CloneArray(buffer, startIndex, count), ref blob, ref blobSize, 1)) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                SBUtils.__Global.SetLength(ref blob, blobSize);
                // Example: exportable and userProtected both true give flags 3; both false give 0.
                uint importFlags = 0u;
                if (exportable) importFlags |= 1u;
                if (userProtected) importFlags |= 2u;
                System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(blob, System.Runtime.InteropServices.GCHandleType.Pinned);
                uint importResult;
                try {
                    nint blobPtr = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement<byte>(blob, 0);
                    int blobLength;
                    if (blob != null) blobLength = ((System.Array)blob).Length; else {
                        blobLength = 0;
                    }
                    importResult = SBWinCrypt.__Global.CryptImportKey(provHandle, blobPtr, (uint)blobLength, 0, importFlags, ref importedKey);
                } finally {
                    handle.Free();
                }
                if (importResult == 0u) {
                    int error = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88265, error, "Win32 error: {0}", error);
                }
                keyHandle = importedKey;
                if (!useExistingContainer) ownsProvHandle = true;
                rsaModulus = SBUtils.__Global.CloneArray(modulus);
                rsaPublicExponent = SBUtils.__Global.CloneArray(publicExponent);
            } finally {
                SBUtils.__Global.ReleaseArrays(ref blob, ref modulus, ref publicExponent, ref privateExponent, ref prime1, ref prime2, ref exponent1, ref exponent2, ref coefficient);
            }
        }
        /// <summary>
        /// Follows the same steps as ImportRSAPrivateKey for a DSA private key: a two-pass decode,
        /// the first provider entry for algorithm 29698, a new container with a random name, and a
        /// type-2 blob imported without flags. Unlike the RSA path, there is no enhanced-provider
        /// step and no override from providerNameProp. P, Q, G and Y are kept; the private value x
        /// and all scratch arrays are released at the end.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public void ImportDSAPrivateKey(byte[] buffer, int startIndex, int count) {
            byte[] p = null;
            byte[] q = null;
            byte[] g = null;
            byte[] y = null;
            byte[] x = null;
            int qSize = 0;
            int gSize = 0;
            int ySize = 0;
            int xSize = 0;
            byte[] blob = null;
            nint importedKey = default(nint);
            try {
                int pSize = 0;
                SBDSA.__Global.DecodePrivateKey(SBUtils.__Global.CloneArray(buffer, startIndex, count), p, ref pSize, ref q, ref qSize, ref g, ref gSize, ref y, ref ySize, ref x, ref xSize);
                SBUtils.__Global.SetLength(ref p, pSize);
                SBUtils.__Global.SetLength(ref q, qSize);
                SBUtils.__Global.SetLength(ref g, gSize);
                SBUtils.__Global.SetLength(ref y, ySize);
                SBUtils.__Global.SetLength(ref x, xSize);
                if (!SBDSA.__Global.DecodePrivateKey(SBUtils.__Global.CloneArray(buffer, startIndex, count), p, ref pSize, ref q, ref qSize, ref g, ref gSize, ref y, ref ySize, ref x, ref xSize)) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                SBUtils.__Global.SetLength(ref p, pSize);
                SBUtils.__Global.SetLength(ref q, qSize);
                SBUtils.__Global.SetLength(ref g, gSize);
                SBUtils.__Global.SetLength(ref y, ySize);
                SBUtils.__Global.SetLength(ref x, xSize);
                bool found = false;
                vQN info = null;
                int lastIndex = ((object)FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).FProviderInfos.Count - 1;
                int index = 0;
                if (index <= lastIndex) {
                    lastIndex++;
                    do {
                        info = ((object)FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).FProviderInfos[index] as vQN;
                        if (!((object)FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FFIPSMode ? false : !info.eus) {
                        } else if (info.A(29698, 0, 0, ((object)FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FFIPSMode)) {
                            found = true;
                            break;
                        }
                        index++;
                    } while (index != lastIndex);
                }
                if (!found) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", 29698);
                // The provider name comes straight from the chosen entry; providerNameProp is not
                // consulted on this path.
                CreatePrivateKeyContainer(info.m, info.euq, "", false);
                int blobSize = 0;
                SBUtils.__Global.SetLength(ref blob, 0);
                SBMSKeyBlob.__Global.WriteMSKeyBlob(SBUtils.__Global.CloneArray(buffer, startIndex, count), ref blob, ref blobSize, 2);
                SBUtils.__Global.SetLength(ref blob, blobSize);
                if (!SBMSKeyBlob.__Global.WriteMSKeyBlob(SBUtils.__Global.CloneArray(buffer, startIndex, count), ref blob, ref blobSize, 2)) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                SBUtils.__Global.SetLength(ref blob, blobSize);
                System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(blob, System.Runtime.InteropServices.GCHandleType.Pinned);
                uint importResult;
                try {
                    nint blobPtr = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement<byte>(blob, 0);
                    int blobLength;
                    if (blob != null) blobLength = ((System.Array)blob).Length; else {
                        blobLength = 0;
                    }
                    importResult = SBWinCrypt.__Global.CryptImportKey(provHandle, blobPtr, (uint)blobLength, 0, 0u, ref importedKey);
                } finally {
                    handle.Free();
                }
                if (importResult == 0u) {
                    int error = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88265, error, "Win32 error: {0}", error);
                }
                keyHandle = importedKey;
                ownsProvHandle = true;
                dsaP = SBUtils.__Global.CloneArray(p);
                dsaQ = SBUtils.__Global.CloneArray(q);
                dsaG = SBUtils.__Global.CloneArray(g);
                dsaY = SBUtils.__Global.CloneArray(y);
            } finally {
                SBUtils.__Global.ReleaseArrays(ref blob, ref p, ref q, ref g, ref y, ref x);
            }
        }
        /// <summary>
        /// Imports an RSA public key into a new container and stores its modulus and exponent. The
        /// input is decoded with the raw flag set first. If that fails, it is decoded with the flag
        /// cleared and then re-encoded with the flag set, so the blob writer always receives the
        /// same form. Provider choice, name override and in-memory option work as in
        /// UpdateDSAPublicKey, with the enhanced-provider step added for long keys.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public void ImportRSAPublicKey(byte[] buffer, int startIndex, int count) {
            byte[] modulus = null;
            byte[] exponent = null;
            byte[] blob = null;
            nint importedKey = default(nint);
            byte[] extra = null;
            byte[] encodedKey = null;
            try {
                int modulusSize = 0;
                int exponentSize = 0;
                SBRSA.__Global.DecodePublicKey(SBUtils.__Global.CloneArray(buffer, startIndex, count), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref extra, true);
                SBUtils.__Global.SetLength(ref modulus, modulusSize);
                SBUtils.__Global.SetLength(ref exponent, exponentSize);
                int size;
                // In each decode pair only the second call's result counts; the first call just
                // reports sizes.
                if (!SBRSA.__Global.DecodePublicKey(SBUtils.__Global.CloneArray(buffer, startIndex, count), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref extra, true)) {
                    modulusSize = 0;
                    exponentSize = 0;
                    SBRSA.__Global.DecodePublicKey(SBUtils.__Global.CloneArray(buffer, startIndex, count), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref extra, false);
                    SBUtils.__Global.SetLength(ref modulus, modulusSize);
                    SBUtils.__Global.SetLength(ref exponent, exponentSize);
                    if (!SBRSA.__Global.DecodePublicKey(SBUtils.__Global.CloneArray(buffer, startIndex, count), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref extra, false)) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                    SBUtils.__Global.SetLength(ref modulus, modulusSize);
                    SBUtils.__Global.SetLength(ref exponent, exponentSize);
                    size = 0;
                    // EncodePublicKey also runs twice: with size 0 it reports the length, then it
                    // writes into an array of that size.
                    SBRSA.__Global.EncodePublicKey(modulus, exponent, SBUtils.__Global.EmptyArray(), ref encodedKey, ref size, true);
                    SBUtils.__Global.SetLength(ref encodedKey, size);
                    SBRSA.__Global.EncodePublicKey(modulus, exponent, SBUtils.__Global.EmptyArray(), ref encodedKey, ref size, true);
                    SBUtils.__Global.SetLength(ref encodedKey, size);
                } else encodedKey = SBUtils.__Global.CloneArray(buffer, startIndex, count);
                SBUtils.__Global.SetLength(ref modulus, modulusSize);
                SBUtils.__Global.SetLength(ref exponent, exponentSize);
                int modulusLength;
                if (modulus != null) modulusLength = ((System.Array)modulus).Length; else {
                    modulusLength = 0;
                }
                int keyBits = SBUtils.__Global.BufferBitCount(modulus, 0, modulusLength);
                bool found = false;
                vQN info = null;
                int lastIndex = ((object)FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).FProviderInfos.Count - 1;
                int index = 0;
                if (index <= lastIndex) {
                    lastIndex++;
                    do {
                        info = ((object)FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).FProviderInfos[index] as vQN;
                        if (!((object)FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FFIPSMode ? false : !info.eus) {
                        } else if (info.A(29697, 0, 0, ((object)FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FFIPSMode)) {
                            found = true;
                            break;
                        }
                        index++;
                    } while (index != lastIndex);
                }
                if (!found) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", 29697);
                info = SelectEnhancedProvider(info, keyBits);
                size = 0;
                SBUtils.__Global.SetLength(ref blob, 0);
                int encodedLength;
                if (encodedKey != null) encodedLength = ((System.Array)encodedKey).Length; else {
                    encodedLength = 0;
                }
                // The blob is built from encodedKey, not from the separate modulus and exponent,
                // and uses type 1 as the private-key import does.
                SBMSKeyBlob.__Global.WriteMSPublicKeyBlob(encodedKey, 0, encodedLength, ref blob, 0, ref size, 1);
                SBUtils.__Global.SetLength(ref blob, size);
                if (!SBMSKeyBlob.__Global.WriteMSPublicKeyBlob(encodedKey, 0, encodedLength, ref blob, 0, ref size, 1)) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                SBUtils.__Global.SetLength(ref blob, size);
                string providerProp = providerNameProp;
                int providerPropLength;
                if ((object)providerProp != null) providerPropLength = providerProp.Length; else {
                    providerPropLength = 0;
                }
                string providerName;
                if (providerPropLength > 0) providerName = providerNameProp; else providerName = info.euq;
                // The container name comes from containerNameProp, so it is random when that is
                // empty; the in-memory choice follows FStorePublicKeysInMemoryContainers.
                CreatePrivateKeyContainer(info.m, providerName, containerNameProp, ((object)FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FStorePublicKeysInMemoryContainers);
                System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(blob, System.Runtime.InteropServices.GCHandleType.Pinned);
                uint importResult;
                try {
                    nint blobPtr = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement<byte>(blob, 0);
                    int blobLength;
                    if (blob != null) blobLength = ((System.Array)blob).Length; else {
                        blobLength = 0;
                    }
                    importResult = SBWinCrypt.__Global.CryptImportKey(provHandle, blobPtr, (uint)blobLength, 0, 0u, ref importedKey);
                } finally {
                    handle.Free();
                }
                if (importResult == 0u) {
                    int error = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88265, error, "Win32 error: {0}", error);
                }
                keyHandle = importedKey;
                ownsProvHandle = true;
                rsaModulus = SBUtils.__Global.CloneArray(modulus);
                rsaPublicExponent = SBUtils.__Global.CloneArray(exponent);
            } finally {
                SBUtils.__Global.ReleaseArrays(ref blob, ref modulus, ref exponent);
            }
        }
        /// <summary>
        /// Creates a key of the same algorithm through the provider and copies this key's state
        /// into it. Arrays go through CloneArray, while the certificate context and the CryptoAPI
        /// key are duplicated. Provider contexts are shared with an added reference, and CNG key
        /// handles are duplicated through c; a zero result throws. containerCreated is false on the
        /// copy, so its Reset and import paths do not act on the source's container.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = null) {
            nint duplicatedKey = default(nint);
            SBCryptoProv.TElCustomCryptoKey result = CryptoProvider.CreateKey(algorithm, 0, parameters);
            Win32CryptoKey copy = (object)result as Win32CryptoKey;
            copy.secretKeyBlob = SBUtils.__Global.CloneArray(secretKeyBlob);
            copy.publicKeyBlob = SBUtils.__Global.CloneArray(publicKeyBlob);
            copy.rawRSAKey = rawRSAKey;
            copy.rsaModulus = SBUtils.__Global.CloneArray(rsaModulus);
            copy.rsaPublicExponent = SBUtils.__Global.CloneArray(rsaPublicExponent);
            copy.dsaP = SBUtils.__Global.CloneArray(dsaP);
            copy.dsaQ = SBUtils.__Global.CloneArray(dsaQ);
            copy.dsaG = SBUtils.__Global.CloneArray(dsaG);
            copy.dsaY = SBUtils.__Global.CloneArray(dsaY);
            copy.gostParamSet = SBUtils.__Global.CloneArray(gostParamSet);
            copy.gostDigestParamSet = SBUtils.__Global.CloneArray(gostDigestParamSet);
            copy.gostEncryptionParamSet = SBUtils.__Global.CloneArray(gostEncryptionParamSet);
            if (SBCryptoProvWin32.__Global.b(algorithm)) {
                byte[] curveOID = ecDomainParams.CurveOID;
                int curveOIDLength;
                if (curveOID != null) curveOIDLength = ((System.Array)curveOID).Length; else {
                    curveOIDLength = 0;
                }
                // The curve OID is copied only when the source has one.
                if (curveOIDLength > 0) copy.ecDomainParams.CurveOID = SBUtils.__Global.CloneArray(ecDomainParams.CurveOID);
                bool customCurve;
                // A curve value of 25088 with no OID is copied parameter by parameter; a curve
                // identified by OID needs only the OID copied above.
                if (ecDomainParams.Curve == 25088) {
                    byte[] oid = ecDomainParams.CurveOID;
                    int oidLength;
                    if (oid != null) oidLength = ((System.Array)oid).Length; else {
                        oidLength = 0;
                    }
                    customCurve = oidLength == 0;
                } else customCurve = false;
                if (customCurve) {
                    copy.ecDomainParams.Field = ecDomainParams.Field;
                    copy.ecDomainParams.FieldType = ecDomainParams.FieldType;
                    // 24577 is the value SetKeyProp stores for SB_OID_FLD_TYPE_FP. For it the
                    // prime P is copied; for any other field type, M and K1 to K3 are copied
                    // instead.
                    if (ecDomainParams.FieldType == 24577) copy.ecDomainParams.P = SBUtils.__Global.CloneArray(ecDomainParams.P); else {
                        copy.ecDomainParams.M = ecDomainParams.M;
                        copy.ecDomainParams.K1 = ecDomainParams.K1;
                        copy.ecDomainParams.K2 = ecDomainParams.K2;
                        copy.ecDomainParams.K3 = ecDomainParams.K3;
                    }
                    copy.ecDomainParams.A = SBUtils.__Global.CloneArray(ecDomainParams.A);
                    copy.ecDomainParams.B = SBUtils.__Global.CloneArray(ecDomainParams.B);
                    copy.ecDomainParams.N = SBUtils.__Global.CloneArray(ecDomainParams.N);
                    copy.ecDomainParams.X = SBUtils.__Global.CloneArray(ecDomainParams.X);
                    copy.ecDomainParams.Y = SBUtils.__Global.CloneArray(ecDomainParams.Y);
                    copy.ecDomainParams.H = ecDomainParams.H;
                    copy.ecDomainParams.Seed = SBUtils.__Global.CloneArray(ecDomainParams.Seed);
                }
                copy.ecPublicSet = ecPublicSet;
                copy.ecSecretSet = ecSecretSet;
                copy.ecQX = SBUtils.__Global.CloneArray(ecQX);
                copy.ecQY = SBUtils.__Global.CloneArray(ecQY);
                copy.ecQ = SBUtils.__Global.CloneArray(ecQ);
                copy.ecD = SBUtils.__Global.CloneArray(ecD);
                copy.ecCompressPoints = ecCompressPoints;
                copy.ecHybridPoints = ecHybridPoints;
                copy.ecFlag = ecFlag;
            }
            if ((System.IntPtr)certContext != (nint)0) {
                nint duplicatedContext = SBWinCrypt.__Global.CertDuplicateCertificateContext(certContext);
                // The duplicated context reaches the copy through SetKeyProp, which stores the
                // pointer as the copy's certContext.
                result.SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_WIN32_CERTCONTEXT, SBCryptoProvUtils.__Global.GetBufferFromPointer(duplicatedContext));
            }
            if ((System.IntPtr)keyHandle != (nint)0) {
                // The copy gets its own handle from CryptDuplicateKey rather than sharing this
                // one, so each object destroys only its own key handle.
                SBWinCrypt.__Global.CryptDuplicateKey(keyHandle, 0, 0u, ref duplicatedKey);
                copy.keyHandle = duplicatedKey;
            }
            if ((System.IntPtr)provHandle != (nint)0) {
                // The copy shares the context and inherits ownership. A reference is added only
                // when the source owns the context, so an unowned context stays unowned in the
                // copy. The copy starts with the source's cngKeyHandle, which is replaced by a
                // duplicate when the context is owned and is a CNG provider.
                copy.provHandle = provHandle;
                copy.ownsProvHandle = ownsProvHandle;
                copy.cngKeyHandle = cngKeyHandle;
                if (ownsProvHandle) {
                    if (IsCNGProvHandle()) {
                        SBCryptoProvWin32.__Global.j().CNGStorageProviderAddRef(provHandle);
                        copy.cngKeyHandle = SBCryptoProvWin32.__Global.c(cngKeyHandle);
                        if ((System.IntPtr)copy.cngKeyHandle == (nint)0) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88093, "Failed to clone CNG key handle");
                    } else SBWinCrypt.__Global.CryptContextAddRef(provHandle, 0, 0u);
                }
            }
            if ((System.IntPtr)cachedProvHandle != (nint)0) {
                // The source's cached CNG state decides which add-ref is used.
                if (IsCachedCNGHandle()) {
                    copy.cachedProvHandle = cachedProvHandle;
                    SBCryptoProvWin32.__Global.j().CNGStorageProviderAddRef(cachedProvHandle);
                } else {
                    copy.cachedProvHandle = cachedProvHandle;
                    SBWinCrypt.__Global.CryptContextAddRef(cachedProvHandle, 0, 0u);
                }
                copy.cachedKeySpec = cachedKeySpec;
            }
            // The extra context is shared with one more reference, so each object can release it
            // once.
            if ((System.IntPtr)extraProvHandle != (nint)0) {
                copy.extraProvHandle = extraProvHandle;
                SBWinCrypt.__Global.CryptContextAddRef(extraProvHandle, 0, 0u);
            }
            if ((System.IntPtr)cachedCngKeyHandle != (nint)0) {
                // The cached CNG key is duplicated rather than shared, because Reset frees
                // cachedCngKeyHandle on each object.
                copy.cachedCngKeyHandle = SBCryptoProvWin32.__Global.c(cachedCngKeyHandle);
                if ((System.IntPtr)copy.cachedCngKeyHandle == (nint)0) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88093, "Failed to clone CNG key handle");
            }
            // The symmetric value and IV go to the copy, so a cloned symmetric key can be
            // re-imported with the same material.
            copy.keyValue = SBUtils.__Global.CloneArray(keyValue);
            copy.iv = SBUtils.__Global.CloneArray(iv);
            copy.containerProvType = containerProvType;
            copy.containerProvName = containerProvName;
            copy.containerName = containerName;
            copy.containerNameProp = containerNameProp;
            copy.providerNameProp = providerNameProp;
            // Only the source stays responsible for removing the container it created.
            copy.containerCreated = false;
            copy.secretImported = secretImported;
            copy.secretGenerated = secretGenerated;
            copy.persistent = persistent;
            copy.keyExchangePin = SBUtils.__Global.CloneArray(keyExchangePin);
            copy.signaturePin = SBUtils.__Global.CloneArray(signaturePin);
            copy.strLabel = SBUtils.__Global.CloneArray(strLabel);
            copy.saltSize = saltSize;
            return result;
        }
        /// <summary>
        /// The copy comes from Clone, so it still holds the duplicated certificate context, the
        /// shared provider contexts and the container name; only the private parts cleared below
        /// are removed.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters = null) {
            // The public copy keeps no private part: ClearSecret drops its key handle and secret
            // blob, and the private scalar, secret flags and PINs go with them.
            Win32CryptoKey copy = (Win32CryptoKey)Clone(parameters);
            copy.ClearSecret();
            SBUtils.__Global.SetLength(ref copy.ecD, 0);
            copy.ecSecretSet = false;
            copy.secretImported = false;
            copy.secretGenerated = false;
            SBUtils.__Global.SetLength(ref copy.keyExchangePin, 0);
            SBUtils.__Global.SetLength(ref copy.signaturePin, 0);
            return copy;
        }
        /// <summary>
        /// Clearing the public part clears everything, because ClearPublic is a full Reset.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void ClearPublic() => Reset();
        /// <summary>
        /// Destroys only the CryptoAPI key handle and empties secretKeyBlob. The certificate
        /// context, provider contexts, container and all decoded components stay, so checks that go
        /// through the certificate still see its private key.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void ClearSecret() {
            if ((System.IntPtr)keyHandle != (nint)0) {
                SBWinCrypt.__Global.CryptDestroyKey(keyHandle);
                keyHandle = 0;
            }
            SBUtils.__Global.SetLength(ref secretKeyBlob, 0);
        }
        /// <summary>
        /// Dispatches on propId to the matching field; property ids that match no branch have no
        /// effect. Some branches do more than store a value. PIN changes are pushed to every open
        /// context, and DSA components rebuild the CryptoAPI key. Field values are mapped to
        /// internal codes or rejected, and EC points are decoded into coordinates.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void SetKeyProp(byte[] propId, byte[] value) {
            byte[] pointX = null;
            byte[] pointY = null;
            // The certificate context is unpacked from the buffer by GetPointerFromBuffer;
            // container and provider names are read as UTF-8. The key-exchange PIN branch compares
            // first.
            if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CERTCONTEXT)) certContext = SBCryptoProvUtils.__Global.GetPointerFromBuffer(value); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY)) rawRSAKey = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CONTAINERNAME)) containerNameProp = SBStrUtils.__Global.UTF8ToStr(value); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_WIN32_PROVIDERNAME)) providerNameProp = SBStrUtils.__Global.UTF8ToStr(value); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_WIN32_KEYEXCHANGEPIN)) {
                // A PIN equal to the stored one changes nothing. A new PIN is stored and sent as
                // parameter 32 to each open context; contexts opened later receive it through
                // SetContainerPins.
                if (!SBUtils.__Global.CompareContent(keyExchangePin, value)) {
                    keyExchangePin = SBUtils.__Global.CloneArray(value);
                    if ((System.IntPtr)provHandle != (nint)0) SetProvPin(provHandle, 32u, value);
                    if ((System.IntPtr)cachedProvHandle != (nint)0) SetProvPin(cachedProvHandle, 32u, value);
                    if ((System.IntPtr)extraProvHandle != (nint)0) SetProvPin(extraProvHandle, 32u, value);
                }
            } else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_WIN32_SIGNATUREPIN)) {
                // The same handling for the signature PIN, using parameter 33.
                if (!SBUtils.__Global.CompareContent(signaturePin, value)) {
                    signaturePin = SBUtils.__Global.CloneArray(value);
                    if ((System.IntPtr)provHandle != (nint)0) SetProvPin(provHandle, 33u, value);
                    if ((System.IntPtr)cachedProvHandle != (nint)0) SetProvPin(cachedProvHandle, 33u, value);
                    if ((System.IntPtr)extraProvHandle != (nint)0) SetProvPin(extraProvHandle, 33u, value);
                }
            } else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CNG_KEY_HANDLE)) cngKeyHandle = SBCryptoProvUtils.__Global.GetPointerFromBuffer(value); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CNG_PROV_HANDLE)) provHandle = (nint)SBUtils.__Global.GetInt64BEFromByteArray(value, 0); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_DSA_P)) {
                // Each DSA component passes through x and then UpdateDSAPublicKey, which acts only
                // once all four are set, so the four may arrive in any order.
                dsaP = SBCryptoProvWin32.__Global.x(SBUtils.__Global.CloneArray(value));
                UpdateDSAPublicKey();
            } else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_DSA_Q)) {
                dsaQ = SBCryptoProvWin32.__Global.x(SBUtils.__Global.CloneArray(value));
                UpdateDSAPublicKey();
            } else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_DSA_G)) {
                dsaG = SBCryptoProvWin32.__Global.x(SBUtils.__Global.CloneArray(value));
                UpdateDSAPublicKey();
            } else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_DSA_Y)) {
                dsaY = SBCryptoProvWin32.__Global.x(SBUtils.__Global.CloneArray(value));
                UpdateDSAPublicKey();
            } else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE)) ecDomainParams.CurveOID = value; else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT)) ecDomainParams.Curve = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD)) {
                // The only field OID accepted is the custom-field OID, stored as 24832; any other
                // OID throws.
                if (SBUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_FLD_CUSTOM)) ecDomainParams.Field = 24832; else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88069, "Unknown elliptic curve field");
            } else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT)) ecDomainParams.Field = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE)) {
                // The field-type OID maps to 24577 or 24578; any other OID throws.
                if (SBUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_FLD_TYPE_FP)) ecDomainParams.FieldType = 24577; else if (SBUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_FLD_TYPE_F2M)) ecDomainParams.FieldType = 24578; else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88069, "Unknown elliptic curve field");
            } else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT)) ecDomainParams.FieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_P)) ecDomainParams.P = SBUtils.__Global.CloneArray(value); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_M)) ecDomainParams.M = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K1)) ecDomainParams.K1 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K2)) ecDomainParams.K2 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K3)) ecDomainParams.K3 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_A)) ecDomainParams.A = SBUtils.__Global.CloneArray(value); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_B)) ecDomainParams.B = SBUtils.__Global.CloneArray(value); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_N)) ecDomainParams.N = SBUtils.__Global.CloneArray(value); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_H)) ecDomainParams.H = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_X)) ecDomainParams.X = SBUtils.__Global.CloneArray(value); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_Y)) ecDomainParams.Y = SBUtils.__Global.CloneArray(value); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_SEED)) ecDomainParams.Seed = SBUtils.__Global.CloneArray(value); else {
                int xSize, ySize;
                if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_BP)) {
                    xSize = 0;
                    ySize = 0;
                    // BufferToPoint runs twice: first to learn the coordinate sizes, then into
                    // arrays of those sizes. The check reads xSize == 0 || ySize == 0 and throws
                    // before the second pass.
                    SBECCommon.__Global.BufferToPoint(value, ecDomainParams, ref pointX, ref xSize, ref pointY, ref ySize);
                    if (xSize != 0 ? ySize == 0 : true) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88069, "Unsupported property value ({0})", "EC point");
                    SBUtils.__Global.SetLength(ref pointX, xSize);
                    SBUtils.__Global.SetLength(ref pointY, ySize);
                    SBECCommon.__Global.BufferToPoint(value, ecDomainParams, ref pointX, ref xSize, ref pointY, ref ySize);
                    SBUtils.__Global.SetLength(ref pointX, xSize);
                    SBUtils.__Global.SetLength(ref pointY, ySize);
                    // The decoded base point replaces X and Y of the domain parameters.
                    ecDomainParams.X = pointX;
                    ecDomainParams.Y = pointY;
                } else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_QX)) {
                    ecQX = SBUtils.__Global.CloneArray(value);
                    byte[] qx = ecQX;
                    int qxLength;
                    if (qx != null) qxLength = ((System.Array)qx).Length; else {
                        qxLength = 0;
                    }
                    bool bothSet;
                    if (qxLength > 0) {
                        byte[] qy = ecQY;
                        int qyLength;
                        if (qy != null) qyLength = ((System.Array)qy).Length; else {
                            qyLength = 0;
                        }
                        bothSet = qyLength > 0;
                    } else bothSet = false;
                    // ecPublicSet follows the pair: setting QX alone leaves it false until QY also
                    // has bytes, and an empty QX makes it false again.
                    ecPublicSet = bothSet;
                } else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_QY)) {
                    ecQY = SBUtils.__Global.CloneArray(value);
                    byte[] qx = ecQX;
                    int qxLength;
                    if (qx != null) qxLength = ((System.Array)qx).Length; else {
                        qxLength = 0;
                    }
                    bool bothSet;
                    if (qxLength > 0) {
                        byte[] qy = ecQY;
                        int qyLength;
                        if (qy != null) qyLength = ((System.Array)qy).Length; else {
                            qyLength = 0;
                        }
                        bothSet = qyLength > 0;
                    } else bothSet = false;
                    ecPublicSet = bothSet;
                } else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_Q)) {
                    // For algorithm 29706, Q must be exactly 64 bytes. The first half becomes QX
                    // and the second half QY, each reversed in byte order, and the whole value is
                    // kept in ecQ. Any other length throws.
                    if (algorithm == 29706) {
                        int valueLength;
                        if (value != null) valueLength = ((System.Array)value).Length; else {
                            valueLength = 0;
                        }
                        if (valueLength != 64) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88077, "Invalid property value");
                        SBUtils.__Global.SetLength(ref ecQ, valueLength);
                        // Example: a 64-byte value gives 32-byte halves; bytes 0 to 31 go to ecQX
                        // and bytes 32 to 63 to ecQY, both before the reversal.
                        SBUtils.__Global.SetLength(ref ecQX, valueLength >> 1);
                        SBUtils.__Global.SetLength(ref ecQY, valueLength >> 1);
                        SBUtils.__Global.SBMove(value, 0, ecQ, 0, valueLength);
                        int qxLength;
                        if (ecQX != null) qxLength = ((System.Array)ecQX).Length; else {
                            qxLength = 0;
                        }
                        SBUtils.__Global.SBMove(value, 0, ecQX, 0, qxLength);
                        int qyLength;
                        if (ecQY != null) qyLength = ((System.Array)ecQY).Length; else {
                            qyLength = 0;
                        }
                        SBUtils.__Global.SBMove(value, qxLength, ecQY, 0, qyLength);
                        ecQX = SBUtils.__Global.ChangeByteOrder(ecQX);
                        ecQY = SBUtils.__Global.ChangeByteOrder(ecQY);
                        ecPublicSet = true;
                    } else {
                        xSize = 0;
                        ySize = 0;
                        int valueLength;
                        if (value != null) valueLength = ((System.Array)value).Length; else {
                            valueLength = 0;
                        }
                        // An empty value is ignored and leaves every point field as it was.
                        if (valueLength < 1) return;
                        // The leading byte is read before decoding because it sets the point flags
                        // below.
                        byte pointFormat = value[0];
                        SBECCommon.__Global.BufferToPoint(value, ecDomainParams, ref ecQX, ref xSize, ref ecQY, ref ySize);
                        // The check reads xSize == 0 || ySize == 0, so a point that does not
                        // decode into both coordinates throws.
                        if (xSize != 0 ? ySize == 0 : true) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88069, "Unsupported property value ({0})", "EC point");
                        SBUtils.__Global.SetLength(ref ecQX, xSize);
                        SBUtils.__Global.SetLength(ref ecQY, ySize);
                        SBECCommon.__Global.BufferToPoint(value, ecDomainParams, ref ecQX, ref xSize, ref ecQY, ref ySize);
                        SBUtils.__Global.SetLength(ref ecQX, xSize);
                        SBUtils.__Global.SetLength(ref ecQY, ySize);
                        byte[] qx = ecQX;
                        int qxLength;
                        if (qx != null) qxLength = ((System.Array)qx).Length; else {
                            qxLength = 0;
                        }
                        bool bothSet;
                        if (qxLength > 0) {
                            byte[] qy = ecQY;
                            int qyLength;
                            if (qy != null) qyLength = ((System.Array)qy).Length; else {
                                qyLength = 0;
                            }
                            bothSet = qyLength > 0;
                        } else bothSet = false;
                        ecPublicSet = bothSet;
                        // ecQ keeps the encoded value exactly as given, next to the decoded
                        // coordinates.
                        SBUtils.__Global.SetLength(ref ecQ, valueLength);
                        SBUtils.__Global.SBMove(value, 0, ecQ, 0, valueLength);
                        // A leading byte of 2 or 3 sets compression and leaves ecHybridPoints as
                        // it was. A leading 6 or 7 sets both flags, and any other value, such as
                        // 4, clears both.
                        if (pointFormat == 2 || pointFormat == 3) ecCompressPoints = true; else {
                            if (pointFormat == 6 || pointFormat == 7) {
                                ecCompressPoints = true;
                                ecHybridPoints = true;
                            } else {
                                ecCompressPoints = false;
                                ecHybridPoints = false;
                            }
                        }
                    }
                } else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_D)) {
                    // ecSecretSet follows whether the stored scalar has bytes, so setting an empty
                    // value unsets it.
                    ecD = SBUtils.__Global.CloneArray(value);
                    byte[] d = ecD;
                    int dLength;
                    if (d != null) dLength = ((System.Array)d).Length; else {
                        dLength = 0;
                    }
                    ecSecretSet = dLength > 0;
                } else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS)) ecCompressPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS)) ecHybridPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM)) hashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET)) {
                    // The parameter-set OID is also written into ecDomainParams.CurveOID.
                    gostParamSet = SBUtils.__Global.CloneArray(value);
                    ecDomainParams.CurveOID = value;
                } else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET)) gostDigestParamSet = SBUtils.__Global.CloneArray(value); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET)) gostEncryptionParamSet = SBUtils.__Global.CloneArray(value); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_STRLABEL)) strLabel = SBUtils.__Global.CloneArray(value); else if (SBUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE)) saltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            }
        }
        /// <summary>
        /// No attributes are stored: the getter returns null and leaves prot as it was.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override byte[] GetKeyAttribute(byte[] name, ref bool prot, byte[] defaultValue = null) {
            byte[] result = default;
            return result;
        }
        /// <summary>
        /// The setter ignores all its arguments.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void SetKeyAttribute(byte[] name, byte[] value, bool prot) {
        }
        /// <summary>
        /// Preparation is not offered: both prepare calls throw, and CancelPreparation does
        /// nothing.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void PrepareForEncryption(bool multiUse = false) => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Unsupported feature");
        [System.Security.SecuritySafeCritical]
        public override void PrepareForSigning(bool multiUse = false) => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Unsupported feature");
        [System.Security.SecuritySafeCritical]
        public override void CancelPreparation() {
        }
        /// <summary>
        /// No asynchronous operation ever runs on this key, so the answer is false.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override bool AsyncOperationFinished() => false;
        /// <summary>
        /// Compares algorithm-specific components one by one. Once one differs, every later check
        /// is false. Unless publicOnly, throws when either key is secret but not exportable, because
        /// its private part cannot be read to compare. With publicOnly, private components are
        /// neither read nor compared.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override bool Equals(SBCryptoProv.TElCustomCryptoKey key, bool publicOnly, SBCryptoProv.TElCPParameters parameters = null) {
            bool same = false;
            // Different algorithms never compare equal. This is checked before the exportability
            // test, so such a call cannot throw.
            if (Algorithm != key.Algorithm) return same;
            same = true;
            if (!publicOnly && ((key.IsSecret && !key.IsExportable) || (IsSecret && !IsExportable))) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88107, "Failed to export secret key");
            byte[] otherProp, ownProp;
            if (Algorithm == 29697) {
                // For algorithm 29697 the MGF algorithm and key-format properties of both keys are
                // compared first. Then come the modulus, the exponent and, unless publicOnly, the
                // private exponent.
                same = same && SBUtils.__Global.CompareContent(GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, (byte[])null), key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null)) && SBUtils.__Global.CompareContent(GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, (byte[])null), key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null));
                // Each component is checked in two steps: first the lengths, and only when same is
                // still true and the lengths match, the bytes. Example: a 256-byte modulus against
                // a 255-byte one makes same false, and every later step is then skipped.
                otherProp = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_M, null);
                bool modulusLengthMatches;
                if (same) {
                    int otherLength;
                    if (otherProp != null) otherLength = ((System.Array)otherProp).Length; else {
                        otherLength = 0;
                    }
                    int ownLength;
                    if (rsaModulus != null) ownLength = ((System.Array)rsaModulus).Length; else {
                        ownLength = 0;
                    }
                    modulusLengthMatches = otherLength == ownLength;
                } else modulusLengthMatches = false;
                bool modulusMatches;
                if (modulusLengthMatches) {
                    int ownLength;
                    if (rsaModulus != null) ownLength = ((System.Array)rsaModulus).Length; else {
                        ownLength = 0;
                    }
                    modulusMatches = SBUtils.__Global.CompareMem(rsaModulus, 0, otherProp, 0, ownLength);
                } else modulusMatches = false;
                same = modulusMatches;
                otherProp = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_E, null);
                bool exponentLengthMatches;
                if (same) {
                    int otherLength;
                    if (otherProp != null) otherLength = ((System.Array)otherProp).Length; else {
                        otherLength = 0;
                    }
                    int ownLength;
                    if (rsaPublicExponent != null) ownLength = ((System.Array)rsaPublicExponent).Length; else {
                        ownLength = 0;
                    }
                    exponentLengthMatches = otherLength == ownLength;
                } else exponentLengthMatches = false;
                bool exponentMatches;
                if (exponentLengthMatches) {
                    int ownLength;
                    if (rsaPublicExponent != null) ownLength = ((System.Array)rsaPublicExponent).Length; else {
                        ownLength = 0;
                    }
                    exponentMatches = SBUtils.__Global.CompareMem(rsaPublicExponent, 0, otherProp, 0, ownLength);
                } else exponentMatches = false;
                same = exponentMatches;
                // With publicOnly both sides are null and their lengths match at 0, but that
                // result is never assigned, so same keeps the public outcome.
                otherProp = publicOnly ? null : key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_D, null);
                ownProp = publicOnly ? null : GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_D, (byte[])null);
                bool privateLengthMatches;
                if (same) {
                    int otherLength;
                    if (otherProp != null) otherLength = ((System.Array)otherProp).Length; else {
                        otherLength = 0;
                    }
                    int ownLength;
                    if (ownProp != null) ownLength = ((System.Array)ownProp).Length; else {
                        ownLength = 0;
                    }
                    privateLengthMatches = otherLength == ownLength;
                } else privateLengthMatches = false;
                bool privateMatches;
                if (privateLengthMatches) {
                    int ownLength;
                    if (ownProp != null) ownLength = ((System.Array)ownProp).Length; else {
                        ownLength = 0;
                    }
                    privateMatches = SBUtils.__Global.CompareMem(ownProp, 0, otherProp, 0, ownLength);
                } else privateMatches = false;
                if (!publicOnly) same = privateMatches;
            } else if (Algorithm == 29698) {
                // The DSA order is P, Q, G, the private X unless publicOnly, then Y.
                otherProp = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null);
                bool pLengthMatches;
                if (same) {
                    int otherLength;
                    if (otherProp != null) otherLength = ((System.Array)otherProp).Length; else {
                        otherLength = 0;
                    }
                    int ownLength;
                    if (dsaP != null) ownLength = ((System.Array)dsaP).Length; else {
                        ownLength = 0;
                    }
                    pLengthMatches = otherLength == ownLength;
                } else pLengthMatches = false;
                bool pMatches;
                if (pLengthMatches) {
                    int ownLength;
                    if (dsaP != null) ownLength = ((System.Array)dsaP).Length; else {
                        ownLength = 0;
                    }
                    pMatches = SBUtils.__Global.CompareMem(dsaP, 0, otherProp, 0, ownLength);
                } else pMatches = false;
                same = pMatches;
                otherProp = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null);
                bool qLengthMatches;
                if (same) {
                    int otherLength;
                    if (otherProp != null) otherLength = ((System.Array)otherProp).Length; else {
                        otherLength = 0;
                    }
                    int ownLength;
                    if (dsaQ != null) ownLength = ((System.Array)dsaQ).Length; else {
                        ownLength = 0;
                    }
                    qLengthMatches = otherLength == ownLength;
                } else qLengthMatches = false;
                bool qMatches;
                if (qLengthMatches) {
                    int ownLength;
                    if (dsaQ != null) ownLength = ((System.Array)dsaQ).Length; else {
                        ownLength = 0;
                    }
                    qMatches = SBUtils.__Global.CompareMem(dsaQ, 0, otherProp, 0, ownLength);
                } else qMatches = false;
                same = qMatches;
                otherProp = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null);
                bool gLengthMatches;
                if (same) {
                    int otherLength;
                    if (otherProp != null) otherLength = ((System.Array)otherProp).Length; else {
                        otherLength = 0;
                    }
                    int ownLength;
                    if (dsaG != null) ownLength = ((System.Array)dsaG).Length; else {
                        ownLength = 0;
                    }
                    gLengthMatches = otherLength == ownLength;
                } else gLengthMatches = false;
                bool gMatches;
                if (gLengthMatches) {
                    int ownLength;
                    if (dsaG != null) ownLength = ((System.Array)dsaG).Length; else {
                        ownLength = 0;
                    }
                    gMatches = SBUtils.__Global.CompareMem(dsaG, 0, otherProp, 0, ownLength);
                } else gMatches = false;
                same = gMatches;
                otherProp = publicOnly ? null : key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_X, null);
                ownProp = publicOnly ? null : GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_X, (byte[])null);
                bool xLengthMatches;
                if (same) {
                    int otherLength;
                    if (otherProp != null) otherLength = ((System.Array)otherProp).Length; else {
                        otherLength = 0;
                    }
                    int ownLength;
                    if (ownProp != null) ownLength = ((System.Array)ownProp).Length; else {
                        ownLength = 0;
                    }
                    xLengthMatches = otherLength == ownLength;
                } else xLengthMatches = false;
                bool xMatches;
                if (xLengthMatches) {
                    int ownLength;
                    if (ownProp != null) ownLength = ((System.Array)ownProp).Length; else {
                        ownLength = 0;
                    }
                    xMatches = SBUtils.__Global.CompareMem(ownProp, 0, otherProp, 0, ownLength);
                } else xMatches = false;
                // The private result replaces same only when private parts are compared, so with
                // publicOnly the Y check continues from the G result.
                if (!publicOnly) same = xMatches;
                otherProp = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, null);
                bool yLengthMatches;
                if (same) {
                    int otherLength;
                    if (otherProp != null) otherLength = ((System.Array)otherProp).Length; else {
                        otherLength = 0;
                    }
                    int ownLength;
                    if (dsaY != null) ownLength = ((System.Array)dsaY).Length; else {
                        ownLength = 0;
                    }
                    yLengthMatches = otherLength == ownLength;
                } else yLengthMatches = false;
                bool yMatches;
                if (yLengthMatches) {
                    int ownLength;
                    if (dsaY != null) ownLength = ((System.Array)dsaY).Length; else {
                        ownLength = 0;
                    }
                    yMatches = SBUtils.__Global.CompareMem(dsaY, 0, otherProp, 0, ownLength);
                } else yMatches = false;
                same = yMatches;
            } else if (SBCryptoProvWin32.__Global.b(algorithm)) {
                // When b(algorithm) holds, the curve code is compared first. Then come P, A, B, N,
                // X and Y of the domain parameters, the private scalar D unless publicOnly, and
                // the public coordinates QX and QY.
                same = SBUtils.__Global.CompareContent(GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, (byte[])null), key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null));
                otherProp = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
                bool pLengthMatches;
                if (same) {
                    int ownLength;
                    if (ecDomainParams.P != null) ownLength = ((System.Array)ecDomainParams.P).Length; else {
                        ownLength = 0;
                    }
                    int otherLength;
                    if (otherProp != null) otherLength = ((System.Array)otherProp).Length; else {
                        otherLength = 0;
                    }
                    pLengthMatches = ownLength == otherLength;
                } else pLengthMatches = false;
                bool pMatches;
                if (pLengthMatches) {
                    byte[] ownValue = ecDomainParams.P;
                    int ownLength;
                    if (ownValue != null) ownLength = ((System.Array)ownValue).Length; else {
                        ownLength = 0;
                    }
                    pMatches = SBUtils.__Global.CompareMem(ownValue, 0, otherProp, 0, ownLength);
                } else pMatches = false;
                same = pMatches;
                otherProp = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
                bool aLengthMatches;
                if (same) {
                    int ownLength;
                    if (ecDomainParams.A != null) ownLength = ((System.Array)ecDomainParams.A).Length; else {
                        ownLength = 0;
                    }
                    int otherLength;
                    if (otherProp != null) otherLength = ((System.Array)otherProp).Length; else {
                        otherLength = 0;
                    }
                    aLengthMatches = ownLength == otherLength;
                } else aLengthMatches = false;
                bool aMatches;
                if (aLengthMatches) {
                    byte[] ownValue = ecDomainParams.A;
                    int ownLength;
                    if (ownValue != null) ownLength = ((System.Array)ownValue).Length; else {
                        ownLength = 0;
                    }
                    aMatches = SBUtils.__Global.CompareMem(ownValue, 0, otherProp, 0, ownLength);
                } else aMatches = false;
                same = aMatches;
                otherProp = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
                bool bLengthMatches;
                if (same) {
                    int ownLength;
                    if (ecDomainParams.B != null) ownLength = ((System.Array)ecDomainParams.B).Length; else {
                        ownLength = 0;
                    }
                    int otherLength;
                    if (otherProp != null) otherLength = ((System.Array)otherProp).Length; else {
                        otherLength = 0;
                    }
                    bLengthMatches = ownLength == otherLength;
                } else bLengthMatches = false;
                bool bMatches;
                if (bLengthMatches) {
                    byte[] ownValue = ecDomainParams.B;
                    int ownLength;
                    if (ownValue != null) ownLength = ((System.Array)ownValue).Length; else {
                        ownLength = 0;
                    }
                    bMatches = SBUtils.__Global.CompareMem(ownValue, 0, otherProp, 0, ownLength);
                } else bMatches = false;
                same = bMatches;
                otherProp = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
                bool nLengthMatches;
                if (same) {
                    int ownLength;
                    if (ecDomainParams.N != null) ownLength = ((System.Array)ecDomainParams.N).Length; else {
                        ownLength = 0;
                    }
                    int otherLength;
                    if (otherProp != null) otherLength = ((System.Array)otherProp).Length; else {
                        otherLength = 0;
                    }
                    nLengthMatches = ownLength == otherLength;
                } else nLengthMatches = false;
                bool nMatches;
                if (nLengthMatches) {
                    byte[] ownValue = ecDomainParams.N;
                    int ownLength;
                    if (ownValue != null) ownLength = ((System.Array)ownValue).Length; else {
                        ownLength = 0;
                    }
                    nMatches = SBUtils.__Global.CompareMem(ownValue, 0, otherProp, 0, ownLength);
                } else nMatches = false;
                same = nMatches;
                otherProp = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
                bool xLengthMatches;
                if (same) {
                    int ownLength;
                    if (ecDomainParams.X != null) ownLength = ((System.Array)ecDomainParams.X).Length; else {
                        ownLength = 0;
                    }
                    int otherLength;
                    if (otherProp != null) otherLength = ((System.Array)otherProp).Length; else {
                        otherLength = 0;
                    }
                    xLengthMatches = ownLength == otherLength;
                } else xLengthMatches = false;
                bool xMatches;
                if (xLengthMatches) {
                    byte[] ownValue = ecDomainParams.X;
                    int ownLength;
                    if (ownValue != null) ownLength = ((System.Array)ownValue).Length; else {
                        ownLength = 0;
                    }
                    xMatches = SBUtils.__Global.CompareMem(ownValue, 0, otherProp, 0, ownLength);
                } else xMatches = false;
                same = xMatches;
                otherProp = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
                bool yLengthMatches;
                if (same) {
                    int ownLength;
                    if (ecDomainParams.Y != null) ownLength = ((System.Array)ecDomainParams.Y).Length; else {
                        ownLength = 0;
                    }
                    int otherLength;
                    if (otherProp != null) otherLength = ((System.Array)otherProp).Length; else {
                        otherLength = 0;
                    }
                    yLengthMatches = ownLength == otherLength;
                } else yLengthMatches = false;
                bool yMatches;
                if (yLengthMatches) {
                    byte[] ownValue = ecDomainParams.Y;
                    int ownLength;
                    if (ownValue != null) ownLength = ((System.Array)ownValue).Length; else {
                        ownLength = 0;
                    }
                    yMatches = SBUtils.__Global.CompareMem(ownValue, 0, otherProp, 0, ownLength);
                } else yMatches = false;
                same = yMatches;
                // With publicOnly the other side is null, so a key holding ecD fails the length
                // check. That result is discarded, and same stays as it was.
                otherProp = publicOnly ? null : key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
                bool dLengthMatches;
                if (same) {
                    int ownLength;
                    if (ecD != null) ownLength = ((System.Array)ecD).Length; else {
                        ownLength = 0;
                    }
                    int otherLength;
                    if (otherProp != null) otherLength = ((System.Array)otherProp).Length; else {
                        otherLength = 0;
                    }
                    dLengthMatches = ownLength == otherLength;
                } else dLengthMatches = false;
                bool dMatches;
                if (dLengthMatches) {
                    int ownLength;
                    if (ecD != null) ownLength = ((System.Array)ecD).Length; else {
                        ownLength = 0;
                    }
                    dMatches = SBUtils.__Global.CompareMem(ecD, 0, otherProp, 0, ownLength);
                } else dMatches = false;
                if (!publicOnly) same = dMatches;
                otherProp = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
                bool qxLengthMatches;
                if (same) {
                    int ownLength;
                    if (ecQX != null) ownLength = ((System.Array)ecQX).Length; else {
                        ownLength = 0;
                    }
                    int otherLength;
                    if (otherProp != null) otherLength = ((System.Array)otherProp).Length; else {
                        otherLength = 0;
                    }
                    qxLengthMatches = ownLength == otherLength;
                } else qxLengthMatches = false;
                bool qxMatches;
                if (qxLengthMatches) {
                    int ownLength;
                    if (ecQX != null) ownLength = ((System.Array)ecQX).Length; else {
                        ownLength = 0;
                    }
                    qxMatches = SBUtils.__Global.CompareMem(ecQX, 0, otherProp, 0, ownLength);
                } else qxMatches = false;
                same = qxMatches;
                otherProp = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
                bool qyLengthMatches;
                if (same) {
                    int ownLength;
                    if (ecQY != null) ownLength = ((System.Array)ecQY).Length; else {
                        ownLength = 0;
                    }
                    int otherLength;
                    if (otherProp != null) otherLength = ((System.Array)otherProp).Length; else {
                        otherLength = 0;
                    }
                    qyLengthMatches = ownLength == otherLength;
                } else qyLengthMatches = false;
                bool qyMatches;
                if (qyLengthMatches) {
                    int ownLength;
                    if (ecQY != null) ownLength = ((System.Array)ecQY).Length; else {
                        ownLength = 0;
                    }
                    qyMatches = SBUtils.__Global.CompareMem(ecQY, 0, otherProp, 0, ownLength);
                } else qyMatches = false;
                same = qyMatches;
            } else same = false;
            // Algorithms outside the three handled groups end here as false.
            return same;
        }
        /// <summary>
        /// Marks the container as kept, so DestroyPrivateKeyContainer, and Reset through it, no
        /// longer acts on it. This lasts until Reset finishes or a new container is created.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void Persistentiate(SBCryptoProv.TElCPParameters parameters = null) => persistent = true;
        /// <summary>
        /// Update and Commit do nothing for this key.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void Update(SBCryptoProv.TElCPParameters parameters = null) {
        }
        [System.Security.SecuritySafeCritical]
        public override void Commit(SBCryptoProv.TElCPParameters parameters = null) {
        }
        /// <summary>
        /// Builds a public key blob from the EC coordinates. It holds a 4-byte little-endian value
        /// chosen by curve, the 4-byte little-endian coordinate size, then X and Y, each at that
        /// size. Throws when b(algorithm) does not hold, a coordinate is missing, or the curve is
        /// not 25101, 25102 or 25103.
        /// </summary>
        public byte[] GetECDSAPublicKeyBlob() {
            if (!SBCryptoProvWin32.__Global.b(algorithm)) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");
            byte[] qx = ecQX;
            int xLength;
            if (qx != null) xLength = ((System.Array)qx).Length; else {
                xLength = 0;
            }
            byte[] qy = ecQY;
            int yLength;
            if (qy != null) yLength = ((System.Array)qy).Length; else {
                yLength = 0;
            }
            // The check reads xLength == 0 || yLength == 0.
            if (xLength != 0 ? yLength == 0 : true) throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88070, "Invalid key material");
            uint magic;
            if (ecDomainParams.Curve == 25101) magic = 827540293u; else if (ecDomainParams.Curve == 25102) magic = 861094725u; else if (ecDomainParams.Curve == 25103) magic = 894649157u; else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Unsupported key material");
            byte[] y, x;
            int coordSize;
            // The shorter coordinate gets leading zero bytes up to the length of the longer one,
            // because both must fill coordSize bytes. Example: a 31-byte X with a 32-byte Y gives
            // X one zero byte in front, coordSize 32 and a 72-byte blob.
            if (xLength < yLength) {
                y = SBUtils.__Global.CloneArray(ecQY);
                x = SBUtils.__Global.PrefixByteArray(ecQX, yLength - xLength, 0);
                coordSize = yLength;
            } else if (yLength < xLength) {
                x = SBUtils.__Global.CloneArray(ecQX);
                y = SBUtils.__Global.PrefixByteArray(ecQY, xLength - yLength, 0);
                coordSize = xLength;
            } else {
                x = SBUtils.__Global.CloneArray(ecQX);
                y = SBUtils.__Global.CloneArray(ecQY);
                coordSize = xLength;
            }
            byte[] blob = default;
            SBUtils.__Global.SetLength(ref blob, 8 + 2 * coordSize);
            SBUtils.__Global.SBMove(x, 0, blob, 8, coordSize);
            SBUtils.__Global.SBMove(y, 0, blob, 8 + coordSize, coordSize);
            // The header goes in after the coordinates, into the first 8 bytes that were left
            // free.
            SBUtils.__Global.GetByteArrayFromDWordLE(magic, blob, 0);
            SBUtils.__Global.GetByteArrayFromDWordLE((uint)coordSize, blob, 4);
            return blob;
        }
        /// <summary>
        /// Every key of this class reports the single shared KeyMetaClass instance.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass() => Win32CryptoKey.KeyMetaClass.Instance;
        /// <summary>
        /// Maps the library's mode codes to the value set as the CryptoAPI cipher mode: 0 and 2
        /// give 1, 3 gives 4, 5 gives 2, and any other code gives 0.
        /// </summary>
        private uint GetWin32CipherMode(int mode) {
            switch (mode) {
            case 2:
            case 0:
                return 1u;
            case 3:
                return 4u;
            case 5:
                return 2u;
            default:
                return 0u;
            }
        }
        public sealed class KeyMetaClass : SBCryptoProv.TElCustomCryptoKey.MetaClass {
            internal static readonly Win32CryptoKey.KeyMetaClass Instance;
            public KeyMetaClass() {
            }
            public override System.Type get_ActualType() => typeof(Win32CryptoKey);
            static KeyMetaClass() => Instance = new Win32CryptoKey.KeyMetaClass();
            public override object @new(SBCryptoProv.TElCustomCryptoProvider provider) => new Win32CryptoKey(provider);
        }
    }
}
