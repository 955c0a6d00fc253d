/*
 * Wraps a key held by the Windows CryptoAPI or CNG behind the library's generic key type. It keeps
 * two kinds of state: raw key material (public and secret bytes, RSA, DSA, EC and GOST parameters)
 * and native handles (certificate context, key, provider context, CNG key, a cached context and an
 * auxiliary one). Imports decode the caller's encoding, pick an entry from the owning provider's
 * list, open a key container and import a key blob into it. Exports return the stored bytes and
 * read the private blob from the certificate's container on demand. Reset releases the native
 * handles, releasing the main context only when this key owns it. The constructor, Generate,
 * ClearPublic and DoDestroy all rely on Reset.
 */
using System;
using System.Runtime.InteropServices;
using WinCrypt = SBWinCrypt.__Global;
using Utils = SBUtils.__Global;
using BufferUtils = SBBufferUtils.__Global;
using KeyProps = SBCryptoProv.__Global;
using Win32Prov = SBCryptoProvWin32.__Global;
using ProvUtils = SBCryptoProvUtils.__Global;

namespace taltalin
{
    internal sealed partial class TElWin32CryptoKey : SBCryptoProv.TElCustomCryptoKey
    {
        /// <summary>
        /// Algorithm identifiers compared with FAlgorithm throughout; UnknownAlgorithm is the value
        /// Reset stores.
        /// </summary>
        private const int RsaAlgorithm = 29697;
        private const int DsaAlgorithm = 29698;
        private const int GostR3410Algorithm = 29700;
        private const int Gost2012Algorithm = 29706;
        private const int UnknownAlgorithm = 32767;
        /// <summary>
        /// Curve ids: CustomCurve marks explicit domain parameters in Clone, and the three named
        /// curves pick the header value in GetECCPublicKeyBlob.
        /// </summary>
        private const int CustomCurve = 25088;
        private const int CurveP256 = 25101;
        private const int CurveP384 = 25102;
        private const int CurveP521 = 25103;
        /// <summary>
        /// Field values set from field OIDs in SetKeyProp. Clone copies P for FieldTypeFp and the M
        /// and K1 to K3 terms for any other type, and CustomField is stored for the custom field
        /// OID.
        /// </summary>
        private const int FieldTypeFp = 24577;
        private const int FieldTypeF2m = 24578;
        private const int CustomField = 24832;

        /// <summary>
        /// Certificate context whose key provider info names the container. Reset frees it with
        /// CertFreeCertificateContext, so this object holds one reference to it.
        /// </summary>
        protected internal nint FCertContext;
        /// <summary>
        /// Private key bytes, filled from an exported blob or copied on ImportSecret; a non-empty
        /// value makes GetIsExportable return true without touching the provider.
        /// </summary>
        protected internal byte[] FSecretKey;
        /// <summary>
        /// Public key in the caller's encoding; ParsePublicKey derives the RSA or DSA numbers from
        /// it.
        /// </summary>
        protected internal byte[] FPublicKey;
        /// <summary>
        /// Passed to the RSA decoder as its last argument in ParsePublicKey; set through the RSA
        /// raw-key property.
        /// </summary>
        protected internal bool FRawRSAKey;
        protected internal byte[] FRSAModulus;
        protected internal byte[] FRSAPublicExponent;
        protected internal byte[] FDSAP;
        protected internal byte[] FDSAQ;
        protected internal byte[] FDSAG;
        protected internal byte[] FDSAY;
        protected internal int FAlgorithm;
        /// <summary>
        /// Native key handle from a blob import; destroyed before any re-import and in Reset and
        /// ClearSecret.
        /// </summary>
        protected internal nint FKeyHandle;
        /// <summary>
        /// Provider context the key lives in. It is released only while FReleaseProvHandle is set,
        /// which ImportSymmetricKey clears because that context comes from its caller.
        /// </summary>
        protected internal nint FProvHandle;
        /// <summary>
        /// CNG key handle; together with a non-zero FProvHandle it makes IsCNGKey true, which
        /// switches Reset to the CNG storage provider release.
        /// </summary>
        protected internal nint FCNGKeyHandle;
        /// <summary>
        /// Context handed out by GetKeyContext when caching is on. The cache holds one reference
        /// and each caller gets another, which the caller must release.
        /// </summary>
        protected internal nint FCachedProvHandle;
        protected internal nint FAuxProvHandle;
        /// <summary>
        /// Key spec saved with the cached context and returned with it on later cache hits.
        /// </summary>
        protected internal uint FCachedKeySpec;
        protected internal nint FCachedCNGKeyHandle;
        protected internal byte[] FValue;
        protected internal byte[] FIV;
        protected internal byte[] FStrLabel;
        protected internal int FSaltSize;
        /// <summary>
        /// True when this object must release FProvHandle; the constructor sets it and symmetric
        /// import clears it.
        /// </summary>
        protected internal bool FReleaseProvHandle;
        protected internal int FProviderType;
        protected internal string FProviderName;
        protected internal string FContainerName;
        /// <summary>
        /// User overrides for container and provider names; an empty value means the name comes
        /// from the certificate or the provider entry.
        /// </summary>
        protected internal string FUserProviderName;
        protected internal string FUserContainerName;
        /// <summary>
        /// Stored PINs, pushed into every context opened later by ApplyPINs and into open contexts
        /// by SetKeyProp when they change.
        /// </summary>
        protected internal byte[] FKeyExchangePIN;
        protected internal byte[] FSignaturePIN;
        /// <summary>
        /// GetIsSecret reads these two flags for a key imported or generated into its own named
        /// container.
        /// </summary>
        protected internal bool FSecretImported;
        protected internal bool FSecretGenerated;
        /// <summary>
        /// Set by CreatePrivateKeyContainer; Reset and the import paths then call
        /// DestroyPrivateKeyContainer before reusing the key.
        /// </summary>
        protected internal bool FContainerCreated;
        /// <summary>
        /// When set, DestroyPrivateKeyContainer forgets the container name without deleting the
        /// container.
        /// </summary>
        protected internal bool FPersistent;
        /// <summary>
        /// Key spec from the certificate's key provider info or fixed for a plain container;
        /// GetKeyContext returns it.
        /// </summary>
        protected internal uint FKeySpec;
        protected internal uint FPubKeySpec;
        /// <summary>
        /// Guards DoDestroy so the teardown runs once.
        /// </summary>
        protected internal bool FDestroyed;
        /// <summary>
        /// Domain parameters created in the constructor and reused by every Reset; only DoDestroy
        /// frees them.
        /// </summary>
        protected internal SBECCommon.TElECDomainParameters FDomainParams;
        /// <summary>
        /// True only when both public coordinates are non-empty (or a GOST 2012 point was set);
        /// GetIsPublic reads it for the EC family.
        /// </summary>
        protected internal bool FECPublicSet;
        protected internal bool FECSecretSet;
        protected internal byte[] FECQX;
        protected internal byte[] FECQY;
        protected internal byte[] FECQ;
        protected internal byte[] FECD;
        /// <summary>
        /// Point-format flags, derived from the first byte of an EC_Q value or set directly through
        /// their own properties.
        /// </summary>
        protected internal bool FECCompressPoints;
        protected internal bool FECHybridPoints;
        protected internal bool FECOptionFlag;
        protected internal int FHashAlgorithm;
        protected internal byte[] FGostParamSet;
        protected internal byte[] FGostDigestParamSet;
        protected internal byte[] FGostEncryptionParamSet;

        /// <summary>
        /// Null-tolerant length helpers; throughout the class a null array or string counts as
        /// length 0.
        /// </summary>
        private static int Len(byte[] value) => value != null ? value.Length : 0;

        private static int Len(string value) => value != null ? value.Length : 0;

        /// <summary>
        /// The lengths are compared first, so arrays of different length never reach the byte
        /// compare.
        /// </summary>
        private static bool SameBytes(byte[] own, byte[] other) =>
            Len(other) == Len(own) && BufferUtils.CompareMem(own, 0, other, 0, Len(own));

        /// <summary>
        /// The owning provider's options cast to the Win32 options type; the FIPS, caching,
        /// machine-account and PIN settings are read from here.
        /// </summary>
        private SBCryptoProvWin32.TElWin32CryptoProviderOptions Win32Options =>
            FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions;

        /// <summary>
        /// Writes a debug line only when a dumper exists and its level is not the default one.
        /// </summary>
        private void DumpDebug(string method, string message)
        {
            var dumper = SBDumper.__Global.Dumper();
            if (dumper != null && dumper.Level != default(SBDumper.TSBDumperDetailLevel))
                dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TElWin32CryptoKey", method, message);
        }

        /// <summary>
        /// Returns the first entry in the provider's list that passes info.G for the algorithm, or
        /// null. In FIPS mode an entry whose a flag is false is skipped before the check, and the
        /// FIPS flag is also passed to the check.
        /// </summary>
        private Dnz FindProviderInfo(int algorithm)
        {
            var provider = FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider;
            bool fipsMode = Win32Options.FFIPSMode;
            for (int i = 0; i < provider.FProviderInfos.Count; i++)
            {
                Dnz info = provider.FProviderInfos[i] as Dnz;
                if (fipsMode && !info.a)
                    continue;
                if (info.G(algorithm, 0, 0, fipsMode))
                    return info;
            }
            return null;
        }

        /// <summary>
        /// Pins the blob so its address stays fixed while the native call reads it, and frees the
        /// pin in finally before the result is checked. A zero return becomes an exception that
        /// carries the Win32 error code.
        /// </summary>
        private static nint ImportKeyBlob(nint prov, byte[] blob, uint flags)
        {
            nint key = 0;
            uint imported;
            GCHandle handle = GCHandle.Alloc(blob, GCHandleType.Pinned);
            try
            {
                imported = WinCrypt.CryptImportKey(prov, Marshal.UnsafeAddrOfPinnedArrayElement(blob, 0), (uint)Len(blob), 0, flags, ref key);
            }
            finally
            {
                handle.Free();
            }
            if (imported == 0u)
            {
                int error = Marshal.GetLastWin32Error();
                throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88265, error, "Win32 error: {0}", error);
            }
            return key;
        }

        /// <summary>
        /// Pins data only for the duration of CryptSetKeyParam; the call's return value is not
        /// looked at.
        /// </summary>
        private static void SetKeyParam(nint key, uint param, byte[] data)
        {
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                WinCrypt.CryptSetKeyParam(key, param, Marshal.UnsafeAddrOfPinnedArrayElement(data, 0), 0u);
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// Exports the private key of the certificate's container into FSecretKey. With checkOnly
        /// it only asks whether an export would produce any data. A zero certificate context gives
        /// false without opening anything.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal bool LoadPrivateKeyFromCertificate(bool checkOnly = false)
        {
            nint store = 0;
            nint context = GetCertContext(ref store);
            if (context == 0)
                return false;
            return LoadPrivateKeyFromContext(context, checkOnly);
        }

        /// <summary>
        /// Returns FCertContext. When it is non-zero, the certificate's store handle is copied out
        /// of its CERT_CONTEXT structure into store; otherwise store is left as the caller passed
        /// it.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal nint GetCertContext(ref nint store)
        {
            nint context = FCertContext;
            if (context != 0)
            {
                SBWinCrypt.CERT_CONTEXT certContext = new SBWinCrypt.CERT_CONTEXT();
                Marshal.PtrToStructure(context, certContext);
                store = certContext.hCertStore;
            }
            return context;
        }

        /// <summary>
        /// Gets a context through GetKeyContext, with caching as the provider options say, then
        /// looks for a user key under the reported spec and, failing that, under the other spec of
        /// the pair 1 and 2. The first key found is exported and destroyed, and the context is
        /// released in finally.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal bool LoadPrivateKeyFromContext(nint certContext, bool checkOnly = false)
        {
            nint key = 0;
            bool result = false;
            uint keySpec = 0u;
            nint prov = 0;
            nint cngKey = 0;
            if (GetKeyContext(ref prov, ref keySpec, ref cngKey, false, GetCacheKeyContexts()))
            {
                // Example: keySpec 2 gives 1, and any other value, 1 included, gives 2.
                uint otherKeySpec = keySpec == 2u ? 1u : 2u;
                try
                {
                    // CryptGetUserKey returns non-zero on success; only then is there a key handle
                    // to export and destroy.
                    if (WinCrypt.CryptGetUserKey(prov, keySpec, ref key) != 0u)
                    {
                        try
                        {
                            result = ExportPrivateKeyBlob(prov, key, checkOnly);
                        }
                        finally
                        {
                            // The key handle is destroyed even when the export throws.
                            WinCrypt.CryptDestroyKey(key);
                        }
                    }
                    else if (WinCrypt.CryptGetUserKey(prov, otherKeySpec, ref key) != 0u)
                    {
                        try
                        {
                            result = ExportPrivateKeyBlob(prov, key, checkOnly);
                        }
                        finally
                        {
                            WinCrypt.CryptDestroyKey(key);
                        }
                    }
                }
                finally
                {
                    DumpDebug("LoadPrivateKeyFromContext", "Releasing context (9)");
                    // prov came from GetKeyContext, which adds a reference even when it hands back
                    // the cached handle. Releasing it here, the CNG way for a CNG key, balances that
                    // reference and does not close the cache. A CNG key that is not the cached one
                    // is freed.
                    if (prov != 0)
                    {
                        if (cngKey != 0)
                        {
                            if (cngKey != FCachedCNGKeyHandle)
                                WinCrypt.NCryptFreeObject(cngKey);
                            Win32Prov.G().FreeCNGStorageProvider(prov);
                        }
                        else
                            WinCrypt.CryptReleaseContext(prov, 0u);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sizes the private blob with a null buffer, exports into unmanaged memory, copies it to a
        /// managed array and parses it twice: the first parse learns the key size, the second fills
        /// a buffer of that size. Only a zero parse result stores the key. With checkOnly, the
        /// answer is whether the sizing call reported a non-zero length.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal bool ExportPrivateKeyBlob(nint prov, nint key, bool checkOnly = false)
        {
            byte[] algIdBytes = null;
            byte[] blob = null;
            nint hash = 0;
            byte[] password = null;
            Utils.SetLength(ref password, 0);
            bool result = true;
            uint size = 0u;
            nint exportKey = 0;
            if (FAlgorithm == GostR3410Algorithm)
            {
                WinCrypt.CryptCreateHash(prov, 32798u, 0, 0u, ref hash);
                password = Utils.BytesOfString("password");
                GCHandle handle = GCHandle.Alloc(password, GCHandleType.Pinned);
                try
                {
                    WinCrypt.CryptHashData(hash, Marshal.UnsafeAddrOfPinnedArrayElement(password, 0), (uint)Len(password), 0u);
                }
                finally
                {
                    handle.Free();
                }
                Utils.SetLength(ref algIdBytes, 4);
                BufferUtils.WriteDWordToByteArrayLE(26143u, algIdBytes, 0);
                SetKeyParam(exportKey, 7u, algIdBytes);
            }
            // First call passes no buffer, so it only reports the blob length in size; a failure
            // here returns false before any memory is allocated.
            if (WinCrypt.CryptExportKey(key, exportKey, 7u, 0u, IntPtr.Zero, ref size) == 0u)
                return false;
            if (checkOnly)
                return size != 0u;
            Utils.SetLength(ref blob, (int)size);
            nint buffer = Marshal.AllocCoTaskMem((int)size);
            try
            {
                // size goes in again because this call may report a different length; the managed
                // copy below uses the updated value.
                if (WinCrypt.CryptExportKey(key, exportKey, 7u, 0u, buffer, ref size) != 0u)
                {
                    int keySize = 0;
                    Utils.SetLength(ref blob, (int)size);
                    Marshal.Copy(buffer, blob, 0, (int)size);
                    byte[] keyData = null;
                    int blobType;
                    // The first parse only reports keySize; its return value is not used.
                    SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keySize, out blobType);
                    Utils.SetLength(ref keyData, keySize);
                    if (SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keySize, out blobType) == 0)
                        FSecretKey = BufferUtils.CloneArray(keyData);
                    else
                        result = false;
                }
                else
                    result = false;
            }
            finally
            {
                // On every path the blob array is cut to zero length and the unmanaged buffer is
                // freed.
                Utils.SetLength(ref blob, 0);
                Marshal.FreeCoTaskMem(buffer);
            }
            return result;
        }

        /// <summary>
        /// Same two-call export and two-pass parse as the private variant, using the public blob
        /// type and no export key. The result goes to FPublicKey, and the prov argument is not
        /// read.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal bool ExportPublicKeyBlob(nint prov, nint key)
        {
            byte[] blob = null;
            bool result = true;
            uint size = 0u;
            if (WinCrypt.CryptExportKey(key, 0, 6u, 0u, IntPtr.Zero, ref size) == 0u)
                return false;
            Utils.SetLength(ref blob, (int)size);
            nint buffer = Marshal.AllocCoTaskMem((int)size);
            try
            {
                if (WinCrypt.CryptExportKey(key, 0, 6u, 0u, buffer, ref size) != 0u)
                {
                    int keySize = 0;
                    Utils.SetLength(ref blob, (int)size);
                    Marshal.Copy(buffer, blob, 0, (int)size);
                    byte[] keyData = null;
                    int blobType;
                    SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keySize, out blobType);
                    Utils.SetLength(ref keyData, keySize);
                    if (SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keySize, out blobType) == 0)
                        FPublicKey = BufferUtils.CloneArray(keyData);
                    else
                        result = false;
                }
                else
                    result = false;
            }
            finally
            {
                Utils.SetLength(ref blob, 0);
                Marshal.FreeCoTaskMem(buffer);
            }
            return result;
        }

        /// <summary>
        /// Opens a context on the container named in the certificate's key provider info with the
        /// fixed provider type 24 and the flags from that info, not its provider name and type.
        /// FKeySpec is taken from the info even when the acquire fails. PINs are applied only to a
        /// context that opened.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal bool AcquireCertificateContextAES(ref nint prov)
        {
            DumpDebug("AcquireCertificateContextAES", "Start");
            bool result = false;
            if (FCertContext == 0)
                return result;
            uint size = 0u;
            // Sizing call: with a null buffer only size is set. If the property is missing, size
            // stays 0 and the second call fails, so result stays false.
            WinCrypt.CertGetCertificateContextProperty(FCertContext, 2u, IntPtr.Zero, ref size);
            nint buffer = Marshal.AllocCoTaskMem((int)size);
            try
            {
                if (WinCrypt.CertGetCertificateContextProperty(FCertContext, 2u, buffer, ref size) != 0u)
                {
                    SBWinCrypt._CRYPT_KEY_PROV_INFO provInfo = new SBWinCrypt._CRYPT_KEY_PROV_INFO();
                    Marshal.PtrToStructure(buffer, provInfo);
                    // A user-set container name wins over the one recorded in the certificate.
                    string container = Len(FUserContainerName) == 0 ? Marshal.PtrToStringUni(provInfo.pwszContainerName) : FUserContainerName;
                    result = WinCrypt.CryptAcquireContext(ref prov, container, null, 24u, provInfo.dwFlags) != 0u;
                    FKeySpec = provInfo.dwKeySpec;
                    if (result)
                        ApplyPINs(prov);
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(buffer);
            }
            DumpDebug("AcquireCertificateContextAES", result ? "Result=true" : "Result=false");
            return result;
        }

        /// <summary>
        /// Opens FContainerName with provider type 24 and no flags, and sets FKeySpec to 2 whether
        /// or not the acquire succeeds.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal bool AcquireKeyContextAES(ref nint prov)
        {
            DumpDebug("AcquireKeyContextAES", "Start");
            bool result = WinCrypt.CryptAcquireContext(ref prov, FContainerName, null, 24u, 0u) != 0u;
            FKeySpec = 2u;
            if (result)
                ApplyPINs(prov);
            DumpDebug("AcquireKeyContextAES", result ? "Result=true" : "Result=false");
            return result;
        }

        /// <summary>
        /// Works like the AES variant, but it uses the provider name and type recorded in the
        /// certificate (the name can be overridden by FUserProviderName) and stores the key spec in
        /// FPubKeySpec instead of FKeySpec.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal bool AcquireCertificateContextPub(ref nint prov)
        {
            DumpDebug("AcquireCertificateContextPub", "Start");
            bool result = false;
            if (FCertContext == 0)
                return result;
            uint size = 0u;
            WinCrypt.CertGetCertificateContextProperty(FCertContext, 2u, IntPtr.Zero, ref size);
            nint buffer = Marshal.AllocCoTaskMem((int)size);
            try
            {
                if (WinCrypt.CertGetCertificateContextProperty(FCertContext, 2u, buffer, ref size) != 0u)
                {
                    SBWinCrypt._CRYPT_KEY_PROV_INFO provInfo = new SBWinCrypt._CRYPT_KEY_PROV_INFO();
                    Marshal.PtrToStructure(buffer, provInfo);
                    string container = Len(FUserContainerName) == 0 ? Marshal.PtrToStringUni(provInfo.pwszContainerName) : FUserContainerName;
                    string providerName = Len(FUserProviderName) == 0 ? Marshal.PtrToStringUni(provInfo.pwszProvName) : FUserProviderName;
                    result = WinCrypt.CryptAcquireContext(ref prov, container, providerName, provInfo.dwProvType, 0u) != 0u;
                    FPubKeySpec = provInfo.dwKeySpec;
                    if (result)
                        ApplyPINs(prov);
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(buffer);
            }
            DumpDebug("AcquireCertificateContextPub", result ? "Result=true" : "Result=false");
            return result;
        }

        /// <summary>
        /// There are three paths. With silent set or caching off, J is called and the caller owns
        /// whatever it leaves in prov and cngKey. On a cache hit, the cached handles are returned
        /// after a reference is added. Otherwise J's values become the cache and an extra reference
        /// is taken, so the caller's release leaves the cache open. cngKey is cleared first, so no
        /// path hands back a stale handle.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal bool GetKeyContext(ref nint prov, ref uint keySpec, ref nint cngKey, bool silent, bool useCache)
        {
            cngKey = 0;
            bool result;
            if (silent || !useCache)
            {
                result = J(ref prov, ref cngKey, silent);
                if (result)
                    keySpec = FKeySpec;
            }
            else if (FCachedProvHandle != 0)
            {
                // Cache hit: the same handle is shared, so a reference is added with the call that
                // matches its kind, and the caller's later release balances it.
                prov = FCachedProvHandle;
                keySpec = FCachedKeySpec;
                if (!IsCachedCNGKey())
                    WinCrypt.CryptContextAddRef(prov, 0, 0u);
                else
                {
                    cngKey = FCachedCNGKeyHandle;
                    Win32Prov.G().CNGStorageProviderAddRef(prov);
                }
                result = true;
            }
            else
            {
                result = J(ref prov, ref cngKey, silent);
                // Only a non-zero context is cached. A true result with a zero context leaves the
                // cache empty and keySpec unchanged.
                if (result && prov != 0)
                {
                    keySpec = FKeySpec;
                    FCachedProvHandle = prov;
                    FCachedCNGKeyHandle = cngKey;
                    // From here two references exist: one that Reset releases for the cache and
                    // one that the caller releases.
                    if (!IsCachedCNGKey())
                        WinCrypt.CryptContextAddRef(prov, 0, 0u);
                    else
                        Win32Prov.G().CNGStorageProviderAddRef(prov);
                    FCachedKeySpec = FKeySpec;
                }
            }
            return result;
        }

        /// <summary>
        /// Fills FRSAModulus and FRSAPublicExponent, or FDSAY, from FPublicKey, and does nothing
        /// when FPublicKey is empty. For RSA the decoder runs twice, first for the sizes and then
        /// into buffers of those sizes. A zero size or a failed decode empties both RSA fields.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void ParsePublicKey()
        {
            byte[] oid = null;
            byte[] probe = null;
            if (Len(FPublicKey) <= 0)
                return;
            if (Algorithm == RsaAlgorithm)
            {
                int modulusSize = 0;
                int exponentSize = 0;
                SBRSA.__Global.DecodePublicKey(FPublicKey, ref probe, ref modulusSize, ref probe, ref exponentSize, ref oid, FRawRSAKey);
                if (modulusSize <= 0 || exponentSize <= 0)
                {
                    Utils.SetLength(ref FRSAModulus, 0);
                    Utils.SetLength(ref FRSAPublicExponent, 0);
                    return;
                }
                Utils.SetLength(ref FRSAModulus, modulusSize);
                Utils.SetLength(ref FRSAPublicExponent, exponentSize);
                if (SBRSA.__Global.DecodePublicKey(FPublicKey, ref FRSAModulus, ref modulusSize, ref FRSAPublicExponent, ref exponentSize, ref oid, FRawRSAKey))
                {
                    Utils.SetLength(ref FRSAModulus, modulusSize);
                    Utils.SetLength(ref FRSAPublicExponent, exponentSize);
                    // Runs only after a successful decode; it rewrites all six RSA and DSA number
                    // fields, not only the two just set.
                    TrimKeyMaterial();
                }
                else
                {
                    Utils.SetLength(ref FRSAModulus, 0);
                    Utils.SetLength(ref FRSAPublicExponent, 0);
                }
            }
            else if (Algorithm == DsaAlgorithm)
            {
                // The DSA public key must load as exactly one ASN.1 field that passes CheckType(2,
                // false); that field's content becomes Y, and anything else empties Y.
                SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
                try
                {
                    bool loaded = false;
                    if (tag.LoadFromBuffer(FPublicKey, 0, Len(FPublicKey)) && tag.Count == 1 && tag.GetField(0).CheckType(2, false))
                    {
                        FDSAY = ((SBASN1Tree.TElASN1SimpleTag)tag.GetField(0)).Content;
                        loaded = true;
                    }
                    if (!loaded)
                        Utils.SetLength(ref FDSAY, 0);
                }
                finally
                {
                    // FreeAndNil takes an object by reference, so the tag goes through a local of
                    // type object and back.
                    object tagObject = tag;
                    Utils.FreeAndNil(ref tagObject);
                    tag = (SBASN1Tree.TElASN1ConstrainedTag)tagObject;
                }
            }
        }

        /// <summary>
        /// Passes each of the six RSA and DSA number fields through Win32Prov.L and stores each
        /// result back in the same field.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void TrimKeyMaterial()
        {
            FRSAModulus = Win32Prov.L(FRSAModulus);
            FRSAPublicExponent = Win32Prov.L(FRSAPublicExponent);
            FDSAP = Win32Prov.L(FDSAP);
            FDSAQ = Win32Prov.L(FDSAQ);
            FDSAG = Win32Prov.L(FDSAG);
            FDSAY = Win32Prov.L(FDSAY);
        }

        /// <summary>
        /// Builds a key blob around FValue, imports it into the caller's context, then sets the IV
        /// and the cipher mode. Non-symmetric algorithms return at once. The context belongs to the
        /// caller, so FReleaseProvHandle is cleared and Reset will not release it.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void ImportSymmetricKey(Dnp context, int mode, nint prov)
        {
            byte[] blob = null;
            byte[] modeBytes = null;
            if (!SBConstants.__Global.IsSymmetricKeyAlgorithm(context.S))
                return;
            if (FKeyHandle != 0)
                WinCrypt.CryptDestroyKey(FKeyHandle);
            FKeyHandle = 0;
            int keyLength = Len(FValue);
            // Blob layout: bytes 0 to 3 are fixed, bytes 4 to 7 hold context.k as a little-endian
            // DWORD, bytes 8 to 11 hold the key length, then the key. Example: a 16-byte key gives
            // a 28-byte blob with 16 written at offset 8.
            Utils.SetLength(ref blob, 12 + keyLength);
            blob[0] = 8;
            blob[1] = 2;
            blob[2] = 0;
            blob[3] = 0;
            BufferUtils.WriteDWordToByteArrayLE((uint)context.k, blob, 4);
            BufferUtils.WriteDWordToByteArrayLE((uint)keyLength, blob, 8);
            BufferUtils.SBMove(FValue, 0, blob, 12, keyLength);
            nint key = ImportKeyBlob(prov, blob, 0u);
            uint cipherMode;
            // The IV is set only for modes other than 5 and 1, and only when one is stored; every
            // other case writes mode value 2. Example: mode 2 with an 8-byte IV sets the IV and
            // writes 1 from MapCipherMode.
            if (mode != 5 && mode != 1 && Len(FIV) > 0)
            {
                SetKeyParam(key, Win32Prov.l, FIV);
                cipherMode = MapCipherMode(mode);
            }
            else
                cipherMode = 2u;
            Utils.SetLength(ref modeBytes, 4);
            BufferUtils.WriteDWordToByteArrayLE(cipherMode, modeBytes, 0);
            SetKeyParam(key, Win32Prov.T, modeBytes);
            FKeyHandle = key;
            FProvHandle = prov;
            FReleaseProvHandle = false;
        }

        /// <summary>
        /// Releases an owned context first, then opens a new container with flag 8. An empty name
        /// is replaced by "SBB" followed by the string form of 16 random bytes. verifyContext adds
        /// the high flag and clears the name, so no named container is used. Failure throws;
        /// success applies the stored PINs and records the provider type and name.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void CreatePrivateKeyContainer(int providerType, string providerName, string containerName = "", bool verifyContext = false)
        {
            byte[] randomBytes = null;
            // The old handle is released here; FProvHandle is overwritten by the acquire below.
            if (FProvHandle != 0 && FReleaseProvHandle)
            {
                DumpDebug("CreatePrivateKeyContainer", "Releasing context (10)");
                WinCrypt.CryptReleaseContext(FProvHandle, 0u);
            }
            if (Len(containerName) == 0)
            {
                Utils.SetLength(ref randomBytes, 16);
                SBRandom.__Global.SBRndGenerate(randomBytes, 0, Len(randomBytes));
                FContainerName = "SBB" + BufferUtils.BinaryToString(randomBytes);
            }
            else
                FContainerName = containerName;
            uint flags = 8u;
            if (verifyContext)
            {
                flags |= 0xF0000000u;
                FContainerName = "";
            }
            // Adds flag 32 when the options ask for the local machine account;
            // DestroyPrivateKeyContainer adds the same flag when it deletes.
            if (Win32Options.FUseLocalMachineAccount)
                flags |= 32u;
            DumpDebug("CreatePrivateKeyContainer", "Acquiring context (4), provider=" + providerName + ", container=" + FContainerName);
            // An empty provider name is passed as null, so CryptAcquireContext picks the default
            // provider for the type.
            string name = Len(providerName) == 0 ? null : providerName;
            if (WinCrypt.CryptAcquireContext(ref FProvHandle, FContainerName, name, (uint)providerType, flags) == 0u)
                throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88266, "Failed to acquire provider context. Provider type: {0}, name: {1}.", providerType, providerName);
            ApplyPINs(FProvHandle);
            FProviderType = providerType;
            FProviderName = providerName;
            FContainerCreated = true;
            // A new container is not persistent, so DestroyPrivateKeyContainer deletes it unless
            // Persistentiate runs first.
            FPersistent = false;
        }

        /// <summary>
        /// Releases the owned, cached and auxiliary contexts, then deletes a named, non-persistent
        /// container by calling CryptAcquireContext with flag 16. Once a name existed, the name,
        /// provider name and created flag are cleared whether or not the delete ran.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void DestroyPrivateKeyContainer()
        {
            nint deleteHandle = 0;
            if (FProvHandle != 0 && FReleaseProvHandle)
            {
                DumpDebug("DestroyPrivateKeyContainer", "Releasing context (11)");
                WinCrypt.CryptReleaseContext(FProvHandle, 0u);
                FProvHandle = 0;
            }
            if (FCachedProvHandle != 0)
            {
                DumpDebug("DestroyPrivateKeyContainer", "Releasing context (12)");
                WinCrypt.CryptReleaseContext(FCachedProvHandle, 0u);
                FCachedProvHandle = 0;
            }
            if (FAuxProvHandle != 0)
            {
                DumpDebug("DestroyPrivateKeyContainer", "Releasing context (13)");
                WinCrypt.CryptReleaseContext(FAuxProvHandle, 0u);
                FAuxProvHandle = 0;
            }
            FCachedKeySpec = 0u;
            uint machineFlag = Win32Options.UseLocalMachineAccount ? 32u : 0u;
            if (Len(FContainerName) != 0)
            {
                // The handle and result of the delete call are not used; the name is forgotten
                // whatever the outcome.
                if (!FPersistent)
                    WinCrypt.CryptAcquireContext(ref deleteHandle, FContainerName, FProviderName, (uint)FProviderType, 16u | machineFlag);
                FContainerName = "";
                FProviderName = "";
                FContainerCreated = false;
            }
        }

        /// <summary>
        /// Rebuilds the native DSA public key once P, Q, G and Y are all non-empty, and does
        /// nothing while any is missing, so the four SetKeyProp calls can arrive in any order. The
        /// old key, owned context and created container are dropped before the new container is
        /// opened.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void UpdateDSAPublicKey()
        {
            byte[] blob = null;
            try
            {
                if (Len(FDSAP) > 0 && Len(FDSAQ) > 0 && Len(FDSAG) > 0 && Len(FDSAY) > 0)
                {
                    if (FKeyHandle != 0)
                    {
                        WinCrypt.CryptDestroyKey(FKeyHandle);
                        FKeyHandle = 0;
                    }
                    if (FProvHandle != 0 && FReleaseProvHandle)
                    {
                        WinCrypt.CryptReleaseContext(FProvHandle, 0u);
                        DumpDebug("UpdateDSAPublicKey", "Releasing context (8)");
                    }
                    FProvHandle = 0;
                    if (FContainerCreated && Len(FContainerName) > 0)
                        DestroyPrivateKeyContainer();
                    // Unlike ImportDSAPrivateKey, this path honours the user provider and
                    // container names, and the memory-container option decides the verify-context
                    // flag.
                    Dnz info = FindProviderInfo(DsaAlgorithm);
                    if (info == null)
                        throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", DsaAlgorithm);
                    int blobSize = 0;
                    Utils.SetLength(ref blob, 0);
                    // The sizing call writes blobSize into an empty buffer, then a second call
                    // writes into a buffer of that size; only the second result is checked.
                    SBMSKeyBlob.__Global.WriteMSDSSPublicKeyBlob(FDSAP, FDSAQ, FDSAG, FDSAY, ref blob, 0, ref blobSize);
                    Utils.SetLength(ref blob, blobSize);
                    if (!SBMSKeyBlob.__Global.WriteMSDSSPublicKeyBlob(FDSAP, FDSAQ, FDSAG, FDSAY, ref blob, 0, ref blobSize))
                        throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                    Utils.SetLength(ref blob, blobSize);
                    string providerName = Len(FUserProviderName) > 0 ? FUserProviderName : info.gpn;
                    CreatePrivateKeyContainer(info.T, providerName, FUserContainerName, Win32Options.FStorePublicKeysInMemoryContainers);
                    FKeyHandle = ImportKeyBlob(FProvHandle, blob, 0u);
                    // The new context belongs to this key, and a key rebuilt from public parts has
                    // no imported or generated secret.
                    FReleaseProvHandle = true;
                    FSecretImported = false;
                    FSecretGenerated = false;
                }
            }
            finally
            {
                // The blob is released on every path, including when the import throws.
                Utils.ReleaseArray(ref blob);
            }
        }

        /// <summary>
        /// Reads the caching option from the owning provider; a provider of another type means no
        /// caching.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal bool GetCacheKeyContexts()
        {
            var provider = FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider;
            if (provider != null)
                return (provider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FCacheKeyContexts;
            return false;
        }

        /// <summary>
        /// Swaps the base RSA provider entry for the enhanced one for keys over 1024 bits. This
        /// needs an entry of type 1 with the base provider's name, UseEnhancedCSP on, and force or
        /// auto-select on. When auto-select is on, the OS version alone decides, even if force is
        /// also set. If no enhanced entry of type 1 is listed, the given entry is returned.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal Dnz SelectEnhancedProvider(Dnz info, int keyBits)
        {
            Dnz result = info;
            var options = Win32Options;
            if (keyBits > 1024 && (options.FForceEnhancedCSPForLongKeys || options.FAutoSelectEnhancedCSP) && options.FUseEnhancedCSP
                && info.T == 1 && info.gpn == "Microsoft Base Cryptographic Provider v1.0")
            {
                bool useEnhanced = false;
                if (options.FAutoSelectEnhancedCSP)
                {
                    int major = Environment.OSVersion.Version.Major;
                    int minor = Environment.OSVersion.Version.Minor;
                    // Example: version 5.1 whose service pack string contains "Service Pack 3"
                    // qualifies, 5.1 with an earlier pack does not, and any major version 6 or
                    // later does.
                    bool servicePack3 = Environment.OSVersion.ServicePack.Contains("Service Pack 3");
                    if (major >= 6)
                        useEnhanced = true;
                    if (major == 5 && minor == 1 && servicePack3)
                        useEnhanced = true;
                }
                else if (options.FForceEnhancedCSPForLongKeys)
                    useEnhanced = true;
                if (useEnhanced)
                {
                    var provider = FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider;
                    for (int i = 0; i < provider.FProviderInfos.Count; i++)
                    {
                        Dnz candidate = provider.FProviderInfos[i] as Dnz;
                        if (candidate.T == 1 && candidate.gpn == "Microsoft Enhanced Cryptographic Provider v1.0")
                        {
                            result = candidate;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs Reset and frees the domain parameters once. FDestroyed is set in finally, so a
        /// Reset that throws still marks the key destroyed and later calls skip the teardown.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void DoDestroy()
        {
            if (!FDestroyed)
            {
                try
                {
                    Reset();
                    object domainParams = FDomainParams;
                    Utils.FreeAndNil(ref domainParams);
                    FDomainParams = (SBECCommon.TElECDomainParameters)domainParams;
                }
                finally
                {
                    FDestroyed = true;
                }
            }
        }

        /// <summary>
        /// Pushes stored PINs into prov: the key-exchange PIN under parameter 32 and the signature
        /// PIN under 33. When a CNG key handle is set, the signature PIN also goes to it as its
        /// smart-card PIN, even if prov is zero. Empty PINs are skipped.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void ApplyPINs(nint prov)
        {
            if (Len(FKeyExchangePIN) > 0 && prov != 0)
                SetProvPIN(prov, 32u, FKeyExchangePIN);
            if (Len(FSignaturePIN) > 0)
            {
                if (prov != 0)
                    SetProvPIN(prov, 33u, FSignaturePIN);
                if (FCNGKeyHandle != 0)
                    SetCNGPIN(prov, FCNGKeyHandle, FSignaturePIN);
            }
        }

        /// <summary>
        /// A CNG key needs both handles; a CNG handle without a provider context does not count.
        /// </summary>
        protected internal bool IsCNGKey() => FProvHandle != 0 && FCNGKeyHandle != 0;

        protected internal bool IsCachedCNGKey() => FCachedProvHandle != 0 && FCachedCNGKeyHandle != 0;

        /// <summary>
        /// For algorithms where Win32Prov.G(FAlgorithm) is true, the key is public only with both
        /// coordinates set or a CNG handle; every other algorithm reports public.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal override bool GetIsPublic()
        {
            if (Win32Prov.G(FAlgorithm))
                return FECPublicSet || FCNGKeyHandle != 0;
            return true;
        }

        /// <summary>
        /// Checks in this order: a certificate context, then an imported or generated key in a
        /// named container, then a CNG key; otherwise the answer is false. With a certificate, J is
        /// called silently, and the key counts as secret when either spec yields a user key, or
        /// when J succeeds with a CNG key or a zero context. Handles obtained for the check are
        /// released before returning.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal override bool GetIsSecret()
        {
            nint key = 0;
            uint resultSize = 0u;
            byte[] usage = null;
            bool result;
            if (FCertContext != 0)
            {
                nint prov = 0;
                nint cngKey = 0;
                if (J(ref prov, ref cngKey, true))
                {
                    if (prov != 0)
                    {
                        if (cngKey == 0)
                        {
                            try
                            {
                                // Spec 2 is tried first, and the second call runs only if it
                                // fails; a found key is destroyed at once.
                                result = WinCrypt.CryptGetUserKey(prov, 2u, ref key) != 0u || WinCrypt.CryptGetUserKey(prov, 1u, ref key) != 0u;
                                if (result)
                                    WinCrypt.CryptDestroyKey(key);
                            }
                            finally
                            {
                                DumpDebug("GetIsSecret", "Releasing context (1)");
                                WinCrypt.CryptReleaseContext(prov, 0u);
                            }
                        }
                        else
                        {
                            result = true;
                            WinCrypt.NCryptFreeObject(cngKey);
                            Win32Prov.G().FreeCNGStorageProvider(prov);
                        }
                    }
                    else
                        result = true;
                }
                else
                    result = false;
            }
            else if (FKeyHandle != 0 && Len(FContainerName) > 0)
                result = FSecretImported || FSecretGenerated;
            else if (FCNGKeyHandle != 0)
            {
                result = false;
                Utils.SetLength(ref usage, 4);
                bool queried;
                GCHandle handle = GCHandle.Alloc(usage, GCHandleType.Pinned);
                try
                {
                    // NCryptGetProperty returns 0 on success. The 4 bytes are read as a
                    // little-endian DWORD, and the key counts as secret when bit value 1 or 2 is
                    // set. Example: 3 gives true, 4 gives false. A failed query leaves the zeroed
                    // buffer, so the answer is false.
                    queried = WinCrypt.NCryptGetProperty(FCNGKeyHandle, "Key Usage", Marshal.UnsafeAddrOfPinnedArrayElement(usage, 0), 4u, ref resultSize, 0u) == 0;
                }
                finally
                {
                    handle.Free();
                }
                uint keyUsage = BufferUtils.GetDWordFromByteArrayLE(usage, 0);
                if (queried && ((keyUsage & 2u) == 2u || (keyUsage & 1u) == 1u))
                    result = true;
            }
            else
                result = false;
            return result;
        }

        /// <summary>
        /// Stored secret bytes make the key exportable; otherwise a trial export with checkOnly
        /// asks the certificate's container.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal override bool GetIsExportable()
        {
            if (Len(FSecretKey) > 0)
                return true;
            return LoadPrivateKeyFromCertificate(true);
        }

        /// <summary>
        /// Always true for this class, whatever FPersistent holds.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal override bool GetIsPersistent() => true;

        [System.Security.SecuritySafeCritical]
        protected internal override bool GetIsValid() => true;

        [System.Security.SecuritySafeCritical]
        protected internal override int GetAlgorithm() => FAlgorithm;

        [System.Security.SecuritySafeCritical]
        protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer() => null;

        /// <summary>
        /// The key object has no mode of its own; ImportSymmetricKey receives the mode as an
        /// argument instead.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal override int GetMode() => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");

        [System.Security.SecuritySafeCritical]
        protected internal override void SetMode(int mode) => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");

        [System.Security.SecuritySafeCritical]
        protected internal override byte[] GetIV() => FIV;

        /// <summary>
        /// The IV reaches the native key only when a key handle exists and the IV has at least 8
        /// bytes. It is stored either way, so ImportSymmetricKey can apply it later.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal override void SetIV(byte[] iv)
        {
            if (FKeyHandle != 0 && Len(iv) >= 8)
                SetKeyParam(FKeyHandle, Win32Prov.l, iv);
            FIV = BufferUtils.CloneArray(iv);
        }

        [System.Security.SecuritySafeCritical]
        protected internal override byte[] GetValue() => FValue;

        /// <summary>
        /// Stores a copy, so later changes to the caller's array do not alter the key.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal override void SetValue(byte[] value) => FValue = BufferUtils.CloneArray(value);

        /// <summary>
        /// Copies the PIN into a buffer one byte longer, ends it with a zero byte and passes its
        /// address to CryptSetProvParam. Example: a 4-byte PIN becomes 5 bytes with data[4] = 0.
        /// </summary>
        [System.Security.SecurityCritical]
        protected internal void SetProvPIN(nint prov, uint param, byte[] pin)
        {
            byte[] data = null;
            Utils.SetLength(ref data, Len(pin) + 1);
            BufferUtils.SBMove(pin, 0, data, 0, Len(pin));
            data[Len(data) - 1] = 0;
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                WinCrypt.CryptSetProvParam(prov, param, Marshal.UnsafeAddrOfPinnedArrayElement(data, 0), 0u);
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// Does nothing without a CNG key or when the option to assign smart-card PINs is off. The
        /// PIN is decoded from UTF-8, re-encoded as a wide string and ended with two zero bytes,
        /// and the length passed includes those two bytes. The prov argument is not read.
        /// </summary>
        [System.Security.SecurityCritical]
        protected internal void SetCNGPIN(nint prov, nint cngKey, byte[] pin)
        {
            if (cngKey == 0)
                return;
            if (FCryptoProvider == null || !Win32Options.FAssignSmartCardPins)
                return;
            string pinText = SBStrUtils.__Global.UTF8ToStr(pin);
            byte[] data = BufferUtils.SBConcatArrays(SBStrUtils.__Global.StrToWideStr(pinText), (byte)0, (byte)0);
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                WinCrypt.NCryptSetProperty(cngKey, "SmartCardPin", Marshal.UnsafeAddrOfPinnedArrayElement(data, 0), (uint)Len(data), 0u);
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// Tears down only on an explicit dispose and only once; base.Dispose runs even when
        /// DoDestroy throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (!FDisposed && !FDestroyed)
                        DoDestroy();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        protected internal override string GetKeyHandle()
        {
            return null;
        }

        /// <summary>
        /// The domain parameters must exist before Reset runs, because Reset calls their Reset. The
        /// handle fields are zeroed so that Reset finds nothing to release.
        /// </summary>
        public TElWin32CryptoKey(SBCryptoProv.TElCustomCryptoProvider provider) : base(provider)
        {
            FCertContext = 0;
            FKeyHandle = 0;
            FProvHandle = 0;
            FReleaseProvHandle = true;
            FContainerCreated = false;
            FCachedProvHandle = 0;
            FAuxProvHandle = 0;
            FCachedKeySpec = 0u;
            FCachedCNGKeyHandle = 0;
            FCNGKeyHandle = 0;
            FDestroyed = false;
            FDomainParams = new SBECCommon.TElECDomainParameters();
            Reset();
        }

        /// <summary>
        /// Releases in a fixed order: certificate, key, main context (only if owned), CNG key,
        /// cached context, cached CNG key, auxiliary context. Each context is released before its
        /// CNG handle is freed, because IsCNGKey and IsCachedCNGKey read those handles to choose
        /// the release call. Then a created container is deleted and names, key bytes, PINs, EC and
        /// GOST data go back to defaults. FValue, FIV and the RSA and DSA number fields are not
        /// cleared.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void Reset()
        {
            if (FCertContext != 0)
            {
                WinCrypt.CertFreeCertificateContext(FCertContext);
                FCertContext = 0;
            }
            if (FKeyHandle != 0)
            {
                WinCrypt.CryptDestroyKey(FKeyHandle);
                FKeyHandle = 0;
            }
            if (FProvHandle != 0)
            {
                // A context that belongs to a caller is only forgotten, not released.
                if (FReleaseProvHandle)
                {
                    DumpDebug("Reset", "Releasing context (3)");
                    if (IsCNGKey())
                        Win32Prov.G().FreeCNGStorageProvider(FProvHandle);
                    else
                        WinCrypt.CryptReleaseContext(FProvHandle, 0u);
                }
                FProvHandle = 0;
            }
            if (FCNGKeyHandle != 0)
            {
                WinCrypt.NCryptFreeObject(FCNGKeyHandle);
                FCNGKeyHandle = 0;
            }
            if (FCachedProvHandle != 0)
            {
                DumpDebug("Reset", "Releasing context (4)");
                if (IsCachedCNGKey())
                    Win32Prov.G().FreeCNGStorageProvider(FCachedProvHandle);
                else
                    WinCrypt.CryptReleaseContext(FCachedProvHandle, 0u);
                FCachedProvHandle = 0;
            }
            if (FCachedCNGKeyHandle != 0)
            {
                WinCrypt.NCryptFreeObject(FCachedCNGKeyHandle);
                FCachedCNGKeyHandle = 0;
            }
            if (FAuxProvHandle != 0)
            {
                DumpDebug("Reset", "Releasing context (5)");
                WinCrypt.CryptReleaseContext(FAuxProvHandle, 0u);
                FAuxProvHandle = 0;
            }
            FCachedKeySpec = 0u;
            // Runs after the context releases above, so DestroyPrivateKeyContainer finds them zero
            // and goes straight to deleting the container.
            if (FContainerCreated && Len(FContainerName) > 0)
                DestroyPrivateKeyContainer();
            FContainerName = "";
            FUserContainerName = "";
            FUserProviderName = "";
            Utils.SetLength(ref FSecretKey, 0);
            Utils.SetLength(ref FPublicKey, 0);
            FRawRSAKey = false;
            FAlgorithm = UnknownAlgorithm;
            FCertContext = 0;
            FKeyHandle = 0;
            FProvHandle = 0;
            FSecretImported = false;
            FSecretGenerated = false;
            FPersistent = false;
            Utils.SetLength(ref FKeyExchangePIN, 0);
            Utils.SetLength(ref FSignaturePIN, 0);
            FDomainParams.Reset();
            FECPublicSet = false;
            FECSecretSet = false;
            Utils.SetLength(ref FECQX, 0);
            Utils.SetLength(ref FECQY, 0);
            Utils.SetLength(ref FECD, 0);
            Utils.SetLength(ref FGostParamSet, 0);
            Utils.SetLength(ref FGostDigestParamSet, 0);
            Utils.SetLength(ref FGostEncryptionParamSet, 0);
            Utils.SetLength(ref FStrLabel, 0);
            // Default salt size after every reset.
            FSaltSize = 20;
        }

        /// <summary>
        /// For symmetric keys Reset clears the algorithm, so it is saved and restored, then bits/8
        /// random bytes fill FValue. Example: 256 bits gives 32 bytes, and 100 bits gives 12,
        /// because the shift rounds down. RSA is handed to e, and any other algorithm throws.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void Generate(int bits, SBCryptoProv.TElCPParameters parameters = null, SBTypes.TSBProgressFunc progressFunc = null, object data = null)
        {
            if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
            {
                int algorithm = FAlgorithm;
                Reset();
                FAlgorithm = algorithm;
                Utils.SetLength(ref FValue, bits >> 3);
                SBRandom.__Global.SBRndGenerate(FValue, 0, Len(FValue));
            }
            else if (FAlgorithm == RsaAlgorithm)
                e(bits, parameters);
            else
                throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");
        }

        [System.Security.SecuritySafeCritical]
        public override void ChangeAlgorithm(int algorithm) => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");

        /// <summary>
        /// Stores a copy of the given range, drops the old native key, owned context and created
        /// container, then rebuilds. RSA is imported into a new container, and the EC family goes
        /// through the EC_Q property. ParsePublicKey then fills the number fields from the stored
        /// bytes.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void ImportPublic(byte[] buffer, int offset, int size, SBCryptoProv.TElCPParameters parameters = null)
        {
            // size bytes are copied from offset, so the range must lie within buffer.
            Utils.SetLength(ref FPublicKey, size);
            BufferUtils.SBMove(buffer, offset, FPublicKey, 0, Len(FPublicKey));
            if (FKeyHandle != 0)
            {
                WinCrypt.CryptDestroyKey(FKeyHandle);
                FKeyHandle = 0;
            }
            if (FProvHandle != 0 && FReleaseProvHandle)
            {
                DumpDebug("ImportPublic", "Releasing context (6)");
                WinCrypt.CryptReleaseContext(FProvHandle, 0u);
            }
            FProvHandle = 0;
            if (FContainerCreated && Len(FContainerName) > 0)
                DestroyPrivateKeyContainer();
            FSecretImported = false;
            FSecretGenerated = false;
            if (FAlgorithm == RsaAlgorithm)
                ImportRSAPublicKey(buffer, offset, size);
            else if (Win32Prov.G(FAlgorithm))
                SetKeyProp((byte[])KeyProps.SB_KEYPROP_EC_Q, FPublicKey);
            ParsePublicKey();
        }

        /// <summary>
        /// For symmetric keys, the buffer is decoded into algorithm, value and IV, which replace
        /// the current ones. For other algorithms, the bytes are kept in FSecretKey and the native
        /// side is rebuilt as in ImportPublic through the RSA or DSA import. FSecretImported is
        /// then set for any non-symmetric algorithm, including one with no native import here.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void ImportSecret(byte[] buffer, int offset, int size, SBCryptoProv.TElCPParameters parameters = null)
        {
            int algorithm = 0;
            byte[] value = null;
            byte[] iv = null;
            try
            {
                if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
                {
                    InternalImportPublic(buffer, offset, size, ref algorithm, ref value, ref iv);
                    FAlgorithm = algorithm;
                    // FValue is set before SetIV, which only stores the IV when no key handle
                    // exists.
                    SetValue(value);
                    SetIV(iv);
                }
                else
                {
                    Utils.SetLength(ref FSecretKey, size);
                    BufferUtils.SBMove(buffer, offset, FSecretKey, 0, Len(FSecretKey));
                    if (FKeyHandle != 0)
                    {
                        WinCrypt.CryptDestroyKey(FKeyHandle);
                        FKeyHandle = 0;
                    }
                    if (FProvHandle != 0 && FReleaseProvHandle)
                    {
                        DumpDebug("ImportSecret", "Releasing context (7)");
                        WinCrypt.CryptReleaseContext(FProvHandle, 0u);
                    }
                    FProvHandle = 0;
                    if (FContainerCreated && Len(FContainerName) > 0)
                        DestroyPrivateKeyContainer();
                    if (FAlgorithm == RsaAlgorithm)
                        ImportRSAPrivateKey(buffer, offset, size, false, false, false);
                    else if (FAlgorithm == DsaAlgorithm)
                        ImportDSAPrivateKey(buffer, offset, size);
                    FSecretImported = true;
                }
            }
            finally
            {
                // value and iv are only filled on the symmetric branch, but they are released on
                // every path.
                Utils.ReleaseArrays(ref value, ref iv);
            }
        }

        /// <summary>
        /// Size protocol: size 0 or a null buffer asks for the needed length, a size that is large
        /// enough gets the bytes and the exact length back, and a smaller size throws. Example: a
        /// 270-byte key with size 300 copies 270 bytes and sets size to 270.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void ExportPublic(ref byte[] buffer, int offset, ref int size, SBCryptoProv.TElCPParameters parameters = null)
        {
            if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
                InternalExportPublic(FAlgorithm, FValue, FIV, ref buffer, offset, ref size);
            else if (size == 0 || buffer == null)
                size = Len(FPublicKey);
            else if (size >= Len(FPublicKey))
            {
                size = Len(FPublicKey);
                BufferUtils.SBMove(FPublicKey, 0, buffer, offset, size);
            }
            else
                throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88080, "Buffer too small");
        }

        /// <summary>
        /// Follows the same size protocol as ExportPublic, after loading the secret from the
        /// certificate if none is stored. A key that is not exportable reports size 0 without
        /// throwing.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void ExportSecret(ref byte[] buffer, int offset, ref int size, SBCryptoProv.TElCPParameters parameters = null)
        {
            if (IsExportable)
            {
                if (Len(FSecretKey) == 0)
                    LoadPrivateKeyFromCertificate(false);
                if (size == 0 || buffer == null)
                    size = Len(FSecretKey);
                else if (size >= Len(FSecretKey))
                {
                    size = Len(FSecretKey);
                    BufferUtils.SBMove(FSecretKey, 0, buffer, offset, size);
                }
                else
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88080, "Buffer too small");
            }
            else
                size = 0;
        }

        /// <summary>
        /// Decodes the caller's key twice (sizes first, then values), opens a new container unless
        /// useExistingContainer is set, writes a key blob from the original bytes and imports it.
        /// exportable adds import flag 1 and userProtected adds flag 2. Only the modulus and public
        /// exponent are kept; every decoded part is released in finally.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public void ImportRSAPrivateKey(byte[] buffer, int offset, int size, bool useExistingContainer = false, bool userProtected = false, bool exportable = false)
        {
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
            try
            {
                int modulusSize = 0;
                // Each decoder call gets a fresh copy of the caller's range, so the caller's
                // buffer is not touched.
                SBRSA.__Global.DecodePrivateKey(BufferUtils.CloneArray(buffer, offset, size), ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref prime1, ref prime1Size, ref prime2, ref prime2Size, ref exponent1, ref exponent1Size, ref exponent2, ref exponent2Size, ref coefficient, ref coefficientSize);
                Utils.SetLength(ref modulus, modulusSize);
                Utils.SetLength(ref publicExponent, publicExponentSize);
                Utils.SetLength(ref privateExponent, privateExponentSize);
                Utils.SetLength(ref prime1, prime1Size);
                Utils.SetLength(ref prime2, prime2Size);
                Utils.SetLength(ref exponent1, exponent1Size);
                Utils.SetLength(ref exponent2, exponent2Size);
                Utils.SetLength(ref coefficient, coefficientSize);
                if (!SBRSA.__Global.DecodePrivateKey(BufferUtils.CloneArray(buffer, offset, size), ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref prime1, ref prime1Size, ref prime2, ref prime2Size, ref exponent1, ref exponent1Size, ref exponent2, ref exponent2Size, ref coefficient, ref coefficientSize))
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                Utils.SetLength(ref modulus, modulusSize);
                Utils.SetLength(ref publicExponent, publicExponentSize);
                // The bit length of the modulus decides whether SelectEnhancedProvider may switch
                // providers; only lengths over 1024 can switch.
                int keyBits = BufferUtils.BufferBitCount(modulus, 0, Len(modulus));
                if (!useExistingContainer)
                {
                    Dnz info = FindProviderInfo(RsaAlgorithm);
                    if (info == null)
                        throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", RsaAlgorithm);
                    info = SelectEnhancedProvider(info, keyBits);
                    // No container name is passed, so CreatePrivateKeyContainer generates a random
                    // one.
                    CreatePrivateKeyContainer(info.T, info.gpn);
                }
                int blobSize = 0;
                Utils.SetLength(ref blob, 0);
                SBMSKeyBlob.__Global.WriteMSKeyBlob(BufferUtils.CloneArray(buffer, offset, size), ref blob, ref blobSize, 1);
                Utils.SetLength(ref blob, blobSize);
                if (!SBMSKeyBlob.__Global.WriteMSKeyBlob(BufferUtils.CloneArray(buffer, offset, size), ref blob, ref blobSize, 1))
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                Utils.SetLength(ref blob, blobSize);
                uint flags = 0u;
                if (exportable)
                    flags |= 1u;
                if (userProtected)
                    flags |= 2u;
                FKeyHandle = ImportKeyBlob(FProvHandle, blob, flags);
                // With an existing container, the context ownership flag is left as it was.
                if (!useExistingContainer)
                    FReleaseProvHandle = true;
                FRSAModulus = BufferUtils.CloneArray(modulus);
                FRSAPublicExponent = BufferUtils.CloneArray(publicExponent);
            }
            finally
            {
                Utils.ReleaseArrays(ref blob, ref modulus, ref publicExponent, ref privateExponent, ref prime1, ref prime2, ref exponent1, ref exponent2, ref coefficient);
            }
        }

        /// <summary>
        /// DSA counterpart of ImportRSAPrivateKey. It decodes in two passes, opens a new container
        /// on the first matching DSA entry (no user names, no enhanced switch), imports a type-2
        /// key blob and keeps P, Q, G and Y. X is released with the other temporaries.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public void ImportDSAPrivateKey(byte[] buffer, int offset, int size)
        {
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
            try
            {
                int pSize = 0;
                SBDSA.__Global.DecodePrivateKey(BufferUtils.CloneArray(buffer, offset, size), p, ref pSize, ref q, ref qSize, ref g, ref gSize, ref y, ref ySize, ref x, ref xSize);
                Utils.SetLength(ref p, pSize);
                Utils.SetLength(ref q, qSize);
                Utils.SetLength(ref g, gSize);
                Utils.SetLength(ref y, ySize);
                Utils.SetLength(ref x, xSize);
                if (!SBDSA.__Global.DecodePrivateKey(BufferUtils.CloneArray(buffer, offset, size), p, ref pSize, ref q, ref qSize, ref g, ref gSize, ref y, ref ySize, ref x, ref xSize))
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                Utils.SetLength(ref p, pSize);
                Utils.SetLength(ref q, qSize);
                Utils.SetLength(ref g, gSize);
                Utils.SetLength(ref y, ySize);
                Utils.SetLength(ref x, xSize);
                Dnz info = FindProviderInfo(DsaAlgorithm);
                if (info == null)
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", DsaAlgorithm);
                CreatePrivateKeyContainer(info.T, info.gpn);
                int blobSize = 0;
                Utils.SetLength(ref blob, 0);
                SBMSKeyBlob.__Global.WriteMSKeyBlob(BufferUtils.CloneArray(buffer, offset, size), ref blob, ref blobSize, 2);
                Utils.SetLength(ref blob, blobSize);
                if (!SBMSKeyBlob.__Global.WriteMSKeyBlob(BufferUtils.CloneArray(buffer, offset, size), ref blob, ref blobSize, 2))
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                Utils.SetLength(ref blob, blobSize);
                FKeyHandle = ImportKeyBlob(FProvHandle, blob, 0u);
                FReleaseProvHandle = true;
                FDSAP = BufferUtils.CloneArray(p);
                FDSAQ = BufferUtils.CloneArray(q);
                FDSAG = BufferUtils.CloneArray(g);
                FDSAY = BufferUtils.CloneArray(y);
            }
            finally
            {
                Utils.ReleaseArrays(ref blob, ref p, ref q, ref g, ref y, ref x);
            }
        }

        /// <summary>
        /// Tries the decoder with its last argument true first. If that fails, it decodes with
        /// false and re-encodes modulus and exponent with true, so the blob writer always gets the
        /// same form. When the first decode succeeds, the caller's bytes are used as they are.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public void ImportRSAPublicKey(byte[] buffer, int offset, int size)
        {
            byte[] modulus = null;
            byte[] exponent = null;
            byte[] blob = null;
            byte[] oid = null;
            byte[] encoded = null;
            try
            {
                int modulusSize = 0;
                int exponentSize = 0;
                SBRSA.__Global.DecodePublicKey(BufferUtils.CloneArray(buffer, offset, size), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref oid, true);
                Utils.SetLength(ref modulus, modulusSize);
                Utils.SetLength(ref exponent, exponentSize);
                if (!SBRSA.__Global.DecodePublicKey(BufferUtils.CloneArray(buffer, offset, size), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref oid, true))
                {
                    modulusSize = 0;
                    exponentSize = 0;
                    SBRSA.__Global.DecodePublicKey(BufferUtils.CloneArray(buffer, offset, size), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref oid, false);
                    Utils.SetLength(ref modulus, modulusSize);
                    Utils.SetLength(ref exponent, exponentSize);
                    if (!SBRSA.__Global.DecodePublicKey(BufferUtils.CloneArray(buffer, offset, size), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref oid, false))
                        throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                    Utils.SetLength(ref modulus, modulusSize);
                    Utils.SetLength(ref exponent, exponentSize);
                    int encodedSize = 0;
                    // EncodePublicKey runs twice: the first call sets encodedSize, the second
                    // writes into a buffer of that size.
                    SBRSA.__Global.EncodePublicKey(modulus, exponent, Utils.EmptyArray(), ref encoded, ref encodedSize, true);
                    Utils.SetLength(ref encoded, encodedSize);
                    SBRSA.__Global.EncodePublicKey(modulus, exponent, Utils.EmptyArray(), ref encoded, ref encodedSize, true);
                    Utils.SetLength(ref encoded, encodedSize);
                }
                else
                    encoded = BufferUtils.CloneArrayPtr(buffer, offset, size);
                Utils.SetLength(ref modulus, modulusSize);
                Utils.SetLength(ref exponent, exponentSize);
                int keyBits = BufferUtils.BufferBitCount(modulus, 0, Len(modulus));
                Dnz info = FindProviderInfo(RsaAlgorithm);
                if (info == null)
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", RsaAlgorithm);
                info = SelectEnhancedProvider(info, keyBits);
                int blobSize = 0;
                Utils.SetLength(ref blob, 0);
                SBMSKeyBlob.__Global.WriteMSPublicKeyBlob(encoded, 0, Len(encoded), ref blob, 0, ref blobSize, 1);
                Utils.SetLength(ref blob, blobSize);
                if (!SBMSKeyBlob.__Global.WriteMSPublicKeyBlob(encoded, 0, Len(encoded), ref blob, 0, ref blobSize, 1))
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                Utils.SetLength(ref blob, blobSize);
                // Like UpdateDSAPublicKey, public RSA keys honour the user provider and container
                // names and the memory-container option.
                string providerName = Len(FUserProviderName) > 0 ? FUserProviderName : info.gpn;
                CreatePrivateKeyContainer(info.T, providerName, FUserContainerName, Win32Options.FStorePublicKeysInMemoryContainers);
                FKeyHandle = ImportKeyBlob(FProvHandle, blob, 0u);
                FReleaseProvHandle = true;
                FRSAModulus = BufferUtils.CloneArray(modulus);
                FRSAPublicExponent = BufferUtils.CloneArray(exponent);
            }
            finally
            {
                Utils.ReleaseArrays(ref blob, ref modulus, ref exponent);
            }
        }

        /// <summary>
        /// Builds a new key through the provider and deep-copies the byte fields. The certificate
        /// context and key handle are duplicated. Owned, cached and auxiliary contexts get an extra
        /// reference, and CNG handles go through Win32Prov.u, which must return non-zero or the
        /// clone throws. The copy's FContainerCreated is false, so only the source deletes the
        /// container.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = null)
        {
            nint duplicateKey = 0;
            SBCryptoProv.TElCustomCryptoKey key = CryptoProvider.CreateKey(FAlgorithm, 0, parameters);
            TElWin32CryptoKey copy = key as TElWin32CryptoKey;
            copy.FSecretKey = BufferUtils.CloneArray(FSecretKey);
            copy.FPublicKey = BufferUtils.CloneArray(FPublicKey);
            copy.FRawRSAKey = FRawRSAKey;
            copy.FRSAModulus = BufferUtils.CloneArray(FRSAModulus);
            copy.FRSAPublicExponent = BufferUtils.CloneArray(FRSAPublicExponent);
            copy.FDSAP = BufferUtils.CloneArray(FDSAP);
            copy.FDSAQ = BufferUtils.CloneArray(FDSAQ);
            copy.FDSAG = BufferUtils.CloneArray(FDSAG);
            copy.FDSAY = BufferUtils.CloneArray(FDSAY);
            copy.FGostParamSet = BufferUtils.CloneArray(FGostParamSet);
            copy.FGostDigestParamSet = BufferUtils.CloneArray(FGostDigestParamSet);
            copy.FGostEncryptionParamSet = BufferUtils.CloneArray(FGostEncryptionParamSet);
            if (Win32Prov.G(FAlgorithm))
            {
                // A named curve copies only its OID. Explicit parameters are copied field by field
                // only when the curve is custom and no OID is set.
                if (Len(FDomainParams.CurveOID) > 0)
                    copy.FDomainParams.CurveOID = BufferUtils.CloneArray(FDomainParams.CurveOID);
                if (FDomainParams.Curve == CustomCurve && Len(FDomainParams.CurveOID) == 0)
                {
                    copy.FDomainParams.Field = FDomainParams.Field;
                    copy.FDomainParams.FieldType = FDomainParams.FieldType;
                    if (FDomainParams.FieldType == FieldTypeFp)
                        copy.FDomainParams.P = BufferUtils.CloneArray(FDomainParams.P);
                    else
                    {
                        copy.FDomainParams.M = FDomainParams.M;
                        copy.FDomainParams.K1 = FDomainParams.K1;
                        copy.FDomainParams.K2 = FDomainParams.K2;
                        copy.FDomainParams.K3 = FDomainParams.K3;
                    }
                    copy.FDomainParams.A = BufferUtils.CloneArray(FDomainParams.A);
                    copy.FDomainParams.B = BufferUtils.CloneArray(FDomainParams.B);
                    copy.FDomainParams.N = BufferUtils.CloneArray(FDomainParams.N);
                    copy.FDomainParams.X = BufferUtils.CloneArray(FDomainParams.X);
                    copy.FDomainParams.Y = BufferUtils.CloneArray(FDomainParams.Y);
                    copy.FDomainParams.H = FDomainParams.H;
                    copy.FDomainParams.Seed = BufferUtils.CloneArray(FDomainParams.Seed);
                }
                copy.FECPublicSet = FECPublicSet;
                copy.FECSecretSet = FECSecretSet;
                copy.FECQX = BufferUtils.CloneArray(FECQX);
                copy.FECQY = BufferUtils.CloneArray(FECQY);
                copy.FECQ = BufferUtils.CloneArray(FECQ);
                copy.FECD = BufferUtils.CloneArray(FECD);
                copy.FECCompressPoints = FECCompressPoints;
                copy.FECHybridPoints = FECHybridPoints;
                copy.FECOptionFlag = FECOptionFlag;
            }
            if (FCertContext != 0)
            {
                nint certContext = WinCrypt.CertDuplicateCertificateContext(FCertContext);
                // The duplicated context is handed over as a pointer buffer through SetKeyProp, so
                // the copy frees its own reference in Reset.
                key.SetKeyProp((byte[])KeyProps.SB_KEYPROP_WIN32_CERTCONTEXT, ProvUtils.GetBufferFromPointer(certContext));
            }
            if (FKeyHandle != 0)
            {
                WinCrypt.CryptDuplicateKey(FKeyHandle, 0, 0u, ref duplicateKey);
                copy.FKeyHandle = duplicateKey;
            }
            if (FProvHandle != 0)
            {
                copy.FProvHandle = FProvHandle;
                copy.FReleaseProvHandle = FReleaseProvHandle;
                copy.FCNGKeyHandle = FCNGKeyHandle;
                // A context owned by a caller is shared without a reference, and the copy inherits
                // FReleaseProvHandle false, so neither key releases it.
                if (FReleaseProvHandle)
                {
                    if (IsCNGKey())
                    {
                        Win32Prov.G().CNGStorageProviderAddRef(FProvHandle);
                        copy.FCNGKeyHandle = Win32Prov.u(FCNGKeyHandle);
                        if (copy.FCNGKeyHandle == 0)
                            throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88093, "Failed to clone CNG key handle");
                    }
                    else
                        WinCrypt.CryptContextAddRef(FProvHandle, 0, 0u);
                }
            }
            if (FCachedProvHandle != 0)
            {
                copy.FCachedProvHandle = FCachedProvHandle;
                // The source's cached CNG state decides which add-ref is used.
                if (IsCachedCNGKey())
                    Win32Prov.G().CNGStorageProviderAddRef(FCachedProvHandle);
                else
                    WinCrypt.CryptContextAddRef(FCachedProvHandle, 0, 0u);
                copy.FCachedKeySpec = FCachedKeySpec;
            }
            if (FAuxProvHandle != 0)
            {
                copy.FAuxProvHandle = FAuxProvHandle;
                WinCrypt.CryptContextAddRef(FAuxProvHandle, 0, 0u);
            }
            // The cached CNG handle is copied separately from the cached context, and a zero
            // result throws.
            if (FCachedCNGKeyHandle != 0)
            {
                copy.FCachedCNGKeyHandle = Win32Prov.u(FCachedCNGKeyHandle);
                if (copy.FCachedCNGKeyHandle == 0)
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88093, "Failed to clone CNG key handle");
            }
            copy.FValue = BufferUtils.CloneArray(FValue);
            copy.FIV = BufferUtils.CloneArray(FIV);
            copy.FProviderType = FProviderType;
            copy.FProviderName = FProviderName;
            copy.FContainerName = FContainerName;
            copy.FUserContainerName = FUserContainerName;
            copy.FUserProviderName = FUserProviderName;
            // The copy still records the container name, but only the source will delete the
            // container.
            copy.FContainerCreated = false;
            copy.FSecretImported = FSecretImported;
            copy.FSecretGenerated = FSecretGenerated;
            copy.FPersistent = FPersistent;
            copy.FKeyExchangePIN = BufferUtils.CloneArray(FKeyExchangePIN);
            copy.FSignaturePIN = BufferUtils.CloneArray(FSignaturePIN);
            copy.FStrLabel = BufferUtils.CloneArray(FStrLabel);
            copy.FSaltSize = FSaltSize;
            return key;
        }

        [System.Security.SecuritySafeCritical]
        public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters = null)
        {
            // The public copy keeps no private part: ClearSecret drops its key handle and secret
            // bytes, and the private scalar, secret flags and PINs go with them.
            TElWin32CryptoKey copy = (TElWin32CryptoKey)Clone(parameters);
            copy.ClearSecret();
            Utils.SetLength(ref copy.FECD, 0);
            copy.FECSecretSet = false;
            copy.FSecretImported = false;
            copy.FSecretGenerated = false;
            Utils.SetLength(ref copy.FKeyExchangePIN, 0);
            Utils.SetLength(ref copy.FSignaturePIN, 0);
            return copy;
        }

        /// <summary>
        /// Clearing the public part clears everything, the same as Reset.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void ClearPublic() => Reset();

        /// <summary>
        /// Drops the native key and the secret bytes; contexts, container, PINs and public material
        /// stay.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void ClearSecret()
        {
            if (FKeyHandle != 0)
            {
                WinCrypt.CryptDestroyKey(FKeyHandle);
                FKeyHandle = 0;
            }
            Utils.SetLength(ref FSecretKey, 0);
        }

        /// <summary>
        /// Compares the property name by content and stores the value. Handle properties are stored
        /// as given, and Reset later frees them. A changed PIN is pushed into every open context.
        /// Each DSA number triggers UpdateDSAPublicKey. EC and GOST values fill the domain
        /// parameters or the point fields. Names that match nothing are ignored.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void SetKeyProp(byte[] name, byte[] value)
        {
            byte[] pointX = null;
            byte[] pointY = null;
            if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_WIN32_CERTCONTEXT))
                FCertContext = ProvUtils.GetPointerFromBuffer(value);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_RSA_RAWKEY))
                FRawRSAKey = ProvUtils.GetBoolFromBuffer(value, false);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_WIN32_CONTAINERNAME))
                FUserContainerName = SBStrUtils.__Global.UTF8ToStr(value);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_WIN32_PROVIDERNAME))
                FUserProviderName = SBStrUtils.__Global.UTF8ToStr(value);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_WIN32_KEYEXCHANGEPIN))
            {
                // An unchanged PIN does nothing; a changed one goes to each of the three contexts
                // that is open.
                if (!BufferUtils.CompareContent(FKeyExchangePIN, value))
                {
                    FKeyExchangePIN = BufferUtils.CloneArray(value);
                    if (FProvHandle != 0)
                        SetProvPIN(FProvHandle, 32u, value);
                    if (FCachedProvHandle != 0)
                        SetProvPIN(FCachedProvHandle, 32u, value);
                    if (FAuxProvHandle != 0)
                        SetProvPIN(FAuxProvHandle, 32u, value);
                }
            }
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_WIN32_SIGNATUREPIN))
            {
                if (!BufferUtils.CompareContent(FSignaturePIN, value))
                {
                    FSignaturePIN = BufferUtils.CloneArray(value);
                    if (FProvHandle != 0)
                    {
                        SetProvPIN(FProvHandle, 33u, value);
                        if (FCNGKeyHandle != 0)
                            SetCNGPIN(FProvHandle, FCNGKeyHandle, value);
                    }
                    if (FCachedProvHandle != 0)
                    {
                        SetProvPIN(FCachedProvHandle, 33u, value);
                        if (FCachedCNGKeyHandle != 0)
                            SetCNGPIN(FCachedProvHandle, FCachedCNGKeyHandle, value);
                    }
                    if (FAuxProvHandle != 0)
                        SetProvPIN(FAuxProvHandle, 33u, value);
                }
            }
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_WIN32_CNG_KEY_HANDLE))
                FCNGKeyHandle = ProvUtils.GetPointerFromBuffer(value);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_WIN32_CNG_PROV_HANDLE))
                FProvHandle = (nint)BufferUtils.GetInt64FromByteArrayBE(value, 0);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_DSA_P))
            {
                // Each DSA part is stored after Win32Prov.L and the native key is rebuilt; nothing
                // is built until all four parts are non-empty.
                FDSAP = Win32Prov.L(BufferUtils.CloneArray(value));
                UpdateDSAPublicKey();
            }
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_DSA_Q))
            {
                FDSAQ = Win32Prov.L(BufferUtils.CloneArray(value));
                UpdateDSAPublicKey();
            }
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_DSA_G))
            {
                FDSAG = Win32Prov.L(BufferUtils.CloneArray(value));
                UpdateDSAPublicKey();
            }
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_DSA_Y))
            {
                FDSAY = Win32Prov.L(BufferUtils.CloneArray(value));
                UpdateDSAPublicKey();
            }
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_CURVE))
                FDomainParams.CurveOID = value;
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_CURVE_INT))
                FDomainParams.Curve = ProvUtils.GetIntegerPropFromBuffer(value, 0);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_FIELD))
            {
                // Only the custom field OID is accepted; any other value throws.
                if (BufferUtils.CompareContent(value, SBConstants.__Global.SB_OID_FLD_CUSTOM))
                    FDomainParams.Field = CustomField;
                else
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88069, "Unknown elliptic curve field");
            }
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_FIELD_INT))
                FDomainParams.Field = ProvUtils.GetIntegerPropFromBuffer(value, 0);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_FIELD_TYPE))
            {
                if (BufferUtils.CompareContent(value, SBConstants.__Global.SB_OID_FLD_TYPE_FP))
                    FDomainParams.FieldType = FieldTypeFp;
                else if (BufferUtils.CompareContent(value, SBConstants.__Global.SB_OID_FLD_TYPE_F2M))
                    FDomainParams.FieldType = FieldTypeF2m;
                else
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88069, "Unknown elliptic curve field");
            }
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_FIELD_TYPE_INT))
                FDomainParams.FieldType = ProvUtils.GetIntegerPropFromBuffer(value, 0);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_P))
                FDomainParams.P = BufferUtils.CloneArray(value);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_M))
                FDomainParams.M = ProvUtils.GetIntegerPropFromBuffer(value, 0);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_K1))
                FDomainParams.K1 = ProvUtils.GetIntegerPropFromBuffer(value, 0);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_K2))
                FDomainParams.K2 = ProvUtils.GetIntegerPropFromBuffer(value, 0);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_K3))
                FDomainParams.K3 = ProvUtils.GetIntegerPropFromBuffer(value, 0);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_A))
                FDomainParams.A = BufferUtils.CloneArray(value);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_B))
                FDomainParams.B = BufferUtils.CloneArray(value);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_N))
                FDomainParams.N = BufferUtils.CloneArray(value);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_H))
                FDomainParams.H = ProvUtils.GetIntegerPropFromBuffer(value, 0);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_X))
                FDomainParams.X = BufferUtils.CloneArray(value);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_Y))
                FDomainParams.Y = BufferUtils.CloneArray(value);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_SEED))
                FDomainParams.Seed = BufferUtils.CloneArray(value);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_BP))
            {
                // The base point is decoded in two passes, first for the coordinate sizes and then
                // into buffers of those sizes; a zero size on the first pass throws.
                int xSize = 0;
                int ySize = 0;
                SBECCommon.__Global.BufferToPoint(value, FDomainParams, ref pointX, ref xSize, ref pointY, ref ySize);
                if (xSize == 0 || ySize == 0)
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88069, "Unsupported property value ({0})", "EC point");
                Utils.SetLength(ref pointX, xSize);
                Utils.SetLength(ref pointY, ySize);
                SBECCommon.__Global.BufferToPoint(value, FDomainParams, ref pointX, ref xSize, ref pointY, ref ySize);
                Utils.SetLength(ref pointX, xSize);
                Utils.SetLength(ref pointY, ySize);
                FDomainParams.X = pointX;
                FDomainParams.Y = pointY;
            }
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_QX))
            {
                FECQX = BufferUtils.CloneArray(value);
                // X and Y can be set in either order; the public flag turns on when the second one
                // arrives non-empty.
                FECPublicSet = Len(FECQX) > 0 && Len(FECQY) > 0;
            }
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_QY))
            {
                FECQY = BufferUtils.CloneArray(value);
                FECPublicSet = Len(FECQX) > 0 && Len(FECQY) > 0;
            }
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_Q))
            {
                // GOST 2012 points must be exactly 64 bytes. The first 32 bytes are X and the last
                // 32 are Y, and each is reversed. Example: input x0..x31 y0..y31 gives FECQX =
                // x31..x0 and FECQY = y31..y0, while FECQ keeps the input order.
                if (FAlgorithm == Gost2012Algorithm)
                {
                    if (Len(value) != 64)
                        throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88077, "Invalid property value");
                    Utils.SetLength(ref FECQ, Len(value));
                    Utils.SetLength(ref FECQX, Len(value) >> 1);
                    Utils.SetLength(ref FECQY, Len(value) >> 1);
                    BufferUtils.SBMove(value, 0, FECQ, 0, Len(value));
                    BufferUtils.SBMove(value, 0, FECQX, 0, Len(FECQX));
                    BufferUtils.SBMove(value, Len(FECQX), FECQY, 0, Len(FECQY));
                    FECQX = BufferUtils.GetReverseByteArray(FECQX);
                    FECQY = BufferUtils.GetReverseByteArray(FECQY);
                    FECPublicSet = true;
                }
                else
                {
                    int xSize = 0;
                    int ySize = 0;
                    // An empty value returns early and leaves the old point in place.
                    if (Len(value) < 1)
                        return;
                    byte format = value[0];
                    SBECCommon.__Global.BufferToPoint(value, FDomainParams, ref FECQX, ref xSize, ref FECQY, ref ySize);
                    if (xSize == 0 || ySize == 0)
                        throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88069, "Unsupported property value ({0})", "EC point");
                    Utils.SetLength(ref FECQX, xSize);
                    Utils.SetLength(ref FECQY, ySize);
                    SBECCommon.__Global.BufferToPoint(value, FDomainParams, ref FECQX, ref xSize, ref FECQY, ref ySize);
                    Utils.SetLength(ref FECQX, xSize);
                    Utils.SetLength(ref FECQY, ySize);
                    FECPublicSet = Len(FECQX) > 0 && Len(FECQY) > 0;
                    Utils.SetLength(ref FECQ, Len(value));
                    BufferUtils.SBMove(value, 0, FECQ, 0, Len(value));
                    // The first byte sets the flags. 2 or 3 set compress and leave hybrid as it
                    // was, 6 or 7 set both, and any other value clears both. Example: 4 clears
                    // both.
                    if (format == 2 || format == 3)
                        FECCompressPoints = true;
                    else if (format == 6 || format == 7)
                    {
                        FECCompressPoints = true;
                        FECHybridPoints = true;
                    }
                    else
                    {
                        FECCompressPoints = false;
                        FECHybridPoints = false;
                    }
                }
            }
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_D))
            {
                // The secret flag follows whether the scalar is non-empty.
                FECD = BufferUtils.CloneArray(value);
                FECSecretSet = Len(FECD) > 0;
            }
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_COMPRESS_POINTS))
                FECCompressPoints = ProvUtils.GetBoolFromBuffer(value, false);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_EC_HYBRID_POINTS))
                FECHybridPoints = ProvUtils.GetBoolFromBuffer(value, false);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_HASH_ALGORITHM))
                FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_GOST_R3410_PARAMSET))
            {
                // The GOST parameter set is also stored as the curve OID, without a copy.
                FGostParamSet = BufferUtils.CloneArray(value);
                FDomainParams.CurveOID = value;
            }
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
                FGostDigestParamSet = BufferUtils.CloneArray(value);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
                FGostEncryptionParamSet = BufferUtils.CloneArray(value);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_STRLABEL))
                FStrLabel = BufferUtils.CloneArray(value);
            else if (BufferUtils.CompareContent(name, KeyProps.SB_KEYPROP_SALT_SIZE))
                FSaltSize = ProvUtils.GetIntegerPropFromBuffer(value, 0);
        }

        /// <summary>
        /// No key attributes are kept, so this returns null, not defaultValue.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override byte[] GetKeyAttribute(byte[] name, ref bool isProtected, byte[] defaultValue = null)
        {
            return null;
        }

        [System.Security.SecuritySafeCritical]
        public override void SetKeyAttribute(byte[] name, byte[] value, bool isProtected)
        {
        }

        [System.Security.SecuritySafeCritical]
        public override void PrepareForEncryption(bool multiUse = false) => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Unsupported feature");

        [System.Security.SecuritySafeCritical]
        public override void PrepareForSigning(bool multiUse = false) => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Unsupported feature");

        [System.Security.SecuritySafeCritical]
        public override void CancelPreparation()
        {
        }

        [System.Security.SecuritySafeCritical]
        public override bool AsyncOperationFinished() => false;

        [System.Security.SecuritySafeCritical]
        public override bool Equals(SBCryptoProv.TElCustomCryptoKey source, bool publicOnly, SBCryptoProv.TElCPParameters parameters = null)
        {
            // Keys of different algorithms are never equal. Unless only public parts are compared,
            // a secret key that cannot be exported throws instead of returning false, because its
            // private part cannot be compared.
            if (Algorithm != source.Algorithm)
                return false;
            if (!publicOnly && ((source.IsSecret && !source.IsExportable) || (IsSecret && !IsExportable)))
                throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88107, "Failed to export secret key");
            bool result;
            byte[] other;
            byte[] own;
            if (Algorithm == RsaAlgorithm)
            {
                result = GetKeyProp((byte[])KeyProps.SB_KEYPROP_MGF_ALGORITHM, (byte[])null) == source.GetKeyProp((byte[])KeyProps.SB_KEYPROP_MGF_ALGORITHM, null)
                    && GetKeyProp((byte[])KeyProps.SB_KEYPROP_KEYFORMAT, (byte[])null) == source.GetKeyProp((byte[])KeyProps.SB_KEYPROP_KEYFORMAT, null);
                other = source.GetKeyProp((byte[])KeyProps.SB_KEYPROP_RSA_M, null);
                result = result && SameBytes(FRSAModulus, other);
                other = source.GetKeyProp((byte[])KeyProps.SB_KEYPROP_RSA_E, null);
                result = result && SameBytes(FRSAPublicExponent, other);
                // Private exponents are fetched through GetKeyProp on both keys and compared by
                // content.
                if (!publicOnly)
                {
                    other = source.GetKeyProp((byte[])KeyProps.SB_KEYPROP_RSA_D, null);
                    own = GetKeyProp((byte[])KeyProps.SB_KEYPROP_RSA_D, (byte[])null);
                    result = result && SameBytes(own, other);
                }
            }
            else if (Algorithm == DsaAlgorithm)
            {
                result = true;
                other = source.GetKeyProp((byte[])KeyProps.SB_KEYPROP_DSA_P, null);
                result = result && SameBytes(FDSAP, other);
                other = source.GetKeyProp((byte[])KeyProps.SB_KEYPROP_DSA_Q, null);
                result = result && SameBytes(FDSAQ, other);
                other = source.GetKeyProp((byte[])KeyProps.SB_KEYPROP_DSA_G, null);
                result = result && SameBytes(FDSAG, other);
                if (!publicOnly)
                {
                    other = source.GetKeyProp((byte[])KeyProps.SB_KEYPROP_DSA_X, null);
                    own = GetKeyProp((byte[])KeyProps.SB_KEYPROP_DSA_X, (byte[])null);
                    result = result && SameBytes(own, other);
                }
                // Y is compared after the private part; every step short-circuits once result is
                // false.
                other = source.GetKeyProp((byte[])KeyProps.SB_KEYPROP_DSA_Y, null);
                result = result && SameBytes(FDSAY, other);
            }
            else if (Win32Prov.G(FAlgorithm))
            {
                // The curve id is compared by content. Domain values and key points are compared
                // byte by byte with SameBytes.
                result = BufferUtils.CompareContent(GetKeyProp((byte[])KeyProps.SB_KEYPROP_EC_CURVE_INT, (byte[])null), source.GetKeyProp((byte[])KeyProps.SB_KEYPROP_EC_CURVE_INT, null));
                other = source.GetKeyProp((byte[])KeyProps.SB_KEYPROP_EC_P, null);
                result = result && SameBytes(FDomainParams.P, other);
                other = source.GetKeyProp((byte[])KeyProps.SB_KEYPROP_EC_A, null);
                result = result && SameBytes(FDomainParams.A, other);
                other = source.GetKeyProp((byte[])KeyProps.SB_KEYPROP_EC_B, null);
                result = result && SameBytes(FDomainParams.B, other);
                other = source.GetKeyProp((byte[])KeyProps.SB_KEYPROP_EC_N, null);
                result = result && SameBytes(FDomainParams.N, other);
                other = source.GetKeyProp((byte[])KeyProps.SB_KEYPROP_EC_X, null);
                result = result && SameBytes(FDomainParams.X, other);
                other = source.GetKeyProp((byte[])KeyProps.SB_KEYPROP_EC_Y, null);
                result = result && SameBytes(FDomainParams.Y, other);
                if (!publicOnly)
                {
                    other = source.GetKeyProp((byte[])KeyProps.SB_KEYPROP_EC_D, null);
                    result = result && SameBytes(FECD, other);
                }
                other = source.GetKeyProp((byte[])KeyProps.SB_KEYPROP_EC_QX, null);
                result = result && SameBytes(FECQX, other);
                other = source.GetKeyProp((byte[])KeyProps.SB_KEYPROP_EC_QY, null);
                result = result && SameBytes(FECQY, other);
            }
            else
                result = false;
            return result;
        }

        /// <summary>
        /// Only sets the flag that stops DestroyPrivateKeyContainer from deleting the container;
        /// nothing is written to the provider.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override void Persistentiate(SBCryptoProv.TElCPParameters parameters = null) => FPersistent = true;

        [System.Security.SecuritySafeCritical]
        public override void Update(SBCryptoProv.TElCPParameters parameters = null)
        {
        }

        [System.Security.SecuritySafeCritical]
        public override void Commit(SBCryptoProv.TElCPParameters parameters = null)
        {
        }

        /// <summary>
        /// Builds a public blob for the three named curves only. It has an 8-byte header (a
        /// curve-specific DWORD, then the coordinate size), followed by X and Y. The shorter
        /// coordinate is prefixed with zero bytes up to the longer length. Example: X of 31 bytes
        /// and Y of 32 give a 72-byte blob with size 32, X at offset 8 and Y at offset 40.
        /// </summary>
        public byte[] GetECCPublicKeyBlob()
        {
            if (!Win32Prov.G(FAlgorithm))
                throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");
            int xSize = Len(FECQX);
            int ySize = Len(FECQY);
            if (xSize == 0 || ySize == 0)
                throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88070, "Invalid key material");
            uint magic;
            if (FDomainParams.Curve == CurveP256)
                magic = 0x31534345u;
            else if (FDomainParams.Curve == CurveP384)
                magic = 0x33534345u;
            else if (FDomainParams.Curve == CurveP521)
                magic = 0x35534345u;
            else
                throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Unsupported key material");
            byte[] x;
            byte[] y;
            int coordinateSize;
            if (xSize < ySize)
            {
                y = BufferUtils.CloneArray(FECQY);
                x = BufferUtils.PrefixByteArray(FECQX, ySize - xSize, 0);
                coordinateSize = ySize;
            }
            else if (ySize < xSize)
            {
                x = BufferUtils.CloneArray(FECQX);
                y = BufferUtils.PrefixByteArray(FECQY, xSize - ySize, 0);
                coordinateSize = xSize;
            }
            else
            {
                x = BufferUtils.CloneArray(FECQX);
                y = BufferUtils.CloneArray(FECQY);
                coordinateSize = xSize;
            }
            byte[] blob = null;
            // Eight header bytes plus two coordinates of equal length.
            Utils.SetLength(ref blob, 8 + 2 * coordinateSize);
            BufferUtils.SBMove(x, 0, blob, 8, coordinateSize);
            BufferUtils.SBMove(y, 0, blob, 8 + coordinateSize, coordinateSize);
            BufferUtils.WriteDWordToByteArrayLE(magic, blob, 0);
            BufferUtils.WriteDWordToByteArrayLE((uint)coordinateSize, blob, 4);
            return blob;
        }

        public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass() => TElWin32CryptoKeyMetaClass.Instance;

        /// <summary>
        /// Maps the caller's mode to the native value: 0 and 2 give 1, 3 gives 4, 5 gives 2, and
        /// any other mode gives 0.
        /// </summary>
        private uint MapCipherMode(int mode)
        {
            switch (mode)
            {
                case 2:
                case 0:
                    return 1u;
                case 3:
                    return 4u;
                case 5:
                    return 2u;
            }
            return 0u;
        }

        public sealed class TElWin32CryptoKeyMetaClass : SBCryptoProv.TElCustomCryptoKey.MetaClass
        {
            internal static readonly TElWin32CryptoKeyMetaClass Instance;

            [System.Security.SecuritySafeCritical]
            public TElWin32CryptoKeyMetaClass()
            {
            }

            public override Type get_ActualType() => typeof(TElWin32CryptoKey);

            static TElWin32CryptoKeyMetaClass() => Instance = new TElWin32CryptoKeyMetaClass();

            public override object @new(SBCryptoProv.TElCustomCryptoProvider provider) => new TElWin32CryptoKey(provider);
        }
    }
}
