namespace velsaNo
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security;

    internal sealed partial class Win32CryptoKey : SBCryptoProv.TElCustomCryptoKey
    {
        /// <summary>
        /// CryptoAPI and CNG constant values passed to the native calls below: key specs, blob
        /// types, the KP_ALGID key parameter, the key-provider-info certificate property, provider
        /// types, context flags, PIN parameters, cipher modes and key-usage bits.
        /// </summary>
        private const uint AT_KEYEXCHANGE = 1u;
        private const uint AT_SIGNATURE = 2u;
        private const uint PUBLICKEYBLOB = 6u;
        private const uint PRIVATEKEYBLOB = 7u;
        private const byte PLAINTEXTKEYBLOB = 8;
        private const byte CUR_BLOB_VERSION = 2;
        private const uint KP_ALGID = 7u;
        private const uint CERT_KEY_PROV_INFO_PROP_ID = 2u;
        private const int PROV_RSA_FULL = 1;
        private const uint PROV_RSA_AES = 24u;
        private const uint CRYPT_EXPORTABLE = 1u;
        private const uint CRYPT_USER_PROTECTED = 2u;
        private const uint CRYPT_NEWKEYSET = 8u;
        private const uint CRYPT_DELETEKEYSET = 16u;
        private const uint CRYPT_MACHINE_KEYSET = 32u;
        private const uint CRYPT_VERIFYCONTEXT = 0xF0000000u;
        private const uint PP_KEYEXCHANGE_PIN = 32u;
        private const uint PP_SIGNATURE_PIN = 33u;
        private const uint CRYPT_MODE_CBC = 1u;
        private const uint CRYPT_MODE_ECB = 2u;
        private const uint CRYPT_MODE_CFB = 4u;
        private const uint NCRYPT_ALLOW_DECRYPT_FLAG = 1u;
        private const uint NCRYPT_ALLOW_SIGNING_FLAG = 2u;

        /// <summary>
        /// Framework identifiers compared against keyAlgorithm; Reset puts AlgorithmUnknown there,
        /// and Generate, ImportPublic, ImportSecret, Equals and the blob getters branch on the
        /// others.
        /// </summary>
        private const int AlgorithmRSA = 29697;
        private const int AlgorithmDSA = 29698;
        private const int AlgorithmDH = 29700;
        private const int AlgorithmGOST2001 = 29706;
        private const int AlgorithmUnknown = 32767;
        /// <summary>
        /// Elliptic-curve identifiers written into domainParams: Clone treats a curve equal to
        /// ECCurveCustom with no OID as explicit parameters, and SetKeyProp maps the field OIDs
        /// onto ECFieldCustom, ECFieldPrime and ECFieldChar2.
        /// </summary>
        private const int ECCurveCustom = 25088;
        private const int ECFieldPrime = 24577;
        private const int ECFieldChar2 = 24578;
        private const int ECFieldCustom = 24832;

        /// <summary>
        /// Certificate context set through the WIN32_CERTCONTEXT property; while it is non-zero,
        /// private-key checks and exports go to the certificate's key container, and Reset frees it
        /// with CertFreeCertificateContext.
        /// </summary>
        protected internal IntPtr certContext;
        /// <summary>
        /// Encoded private key, either copied from ImportSecret input or parsed out of an exported
        /// PRIVATEKEYBLOB; empty means nothing is loaded yet, which makes GetIsExportable and
        /// ExportSecret try the certificate.
        /// </summary>
        protected internal byte[] privateKeyMaterial;
        /// <summary>
        /// Encoded public key copied by ImportPublic; ParsePublicKey, ExportPublic and
        /// GetRSAPublicKeyBlob all read from it.
        /// </summary>
        protected internal byte[] publicKeyMaterial;
        /// <summary>
        /// Passed to the RSA decoder in ParsePublicKey and set from the RSA_RAWKEY property; Reset
        /// clears it.
        /// </summary>
        protected internal bool rawRsaKey;
        /// <summary>
        /// RSA modulus and public exponent, filled by ParsePublicKey or by the RSA import methods
        /// and compared one by one in Equals.
        /// </summary>
        protected internal byte[] rsaModulus;
        protected internal byte[] rsaPublicExponent;
        /// <summary>
        /// DSA parameters and public value; UpdateDSAPublicKey only imports a key once all four are
        /// non-empty.
        /// </summary>
        protected internal byte[] dsaP;
        protected internal byte[] dsaQ;
        protected internal byte[] dsaG;
        protected internal byte[] dsaY;
        /// <summary>
        /// One of the framework algorithm identifiers, read back by GetAlgorithm and kept across
        /// the Reset inside Generate.
        /// </summary>
        protected internal int keyAlgorithm;
        /// <summary>
        /// CryptoAPI key imported into provHandle; each re-import, ClearSecret and Reset destroy it
        /// first, and Clone gives the copy a duplicate rather than sharing it.
        /// </summary>
        protected internal IntPtr keyHandle;
        /// <summary>
        /// Provider context the key lives in; it is released only when ownsProvHandle is set,
        /// through FreeCNGStorageProvider when cngKeyHandle is also set and through
        /// CryptReleaseContext otherwise.
        /// </summary>
        protected internal IntPtr provHandle;
        /// <summary>
        /// CNG key handle set through the CNG_KEY_HANDLE property; together with provHandle it
        /// marks a CNG context for IsCNGKeyContext.
        /// </summary>
        protected internal IntPtr cngKeyHandle;
        /// <summary>
        /// Context stored by ObtainCertificateContext when key-context caching is on; this object
        /// keeps one reference of its own and hands out extra references to callers.
        /// </summary>
        protected internal IntPtr cachedProvHandle;
        /// <summary>
        /// Extra provider context released by Reset and DestroyPrivateKeyContainer, shared with
        /// clones by reference count and given new PINs by SetKeyProp.
        /// </summary>
        protected internal IntPtr auxProvHandle;
        /// <summary>
        /// Key spec that belongs to cachedProvHandle, returned on each cache hit; Reset and
        /// DestroyPrivateKeyContainer both zero it.
        /// </summary>
        protected internal uint cachedKeySpec;
        /// <summary>
        /// CNG key that goes with cachedProvHandle; a caller that receives it must not free it, as
        /// the check in LoadPrivateKeyFromContext shows.
        /// </summary>
        protected internal IntPtr cachedCngKeyHandle;
        /// <summary>
        /// Symmetric key bytes written by Generate, SetValue and ImportSecret and packed into a
        /// plaintext blob by PrepareSymmetricKey.
        /// </summary>
        protected internal byte[] symmetricValue;
        /// <summary>
        /// Symmetric IV, stored as a copy by SetIV; PrepareSymmetricKey applies it when it is
        /// non-empty and the mode takes one.
        /// </summary>
        protected internal byte[] iv;
        /// <summary>
        /// strLabel and saltSize are only stored, cleared by Reset (saltSize goes back to 20) and
        /// copied by Clone in this class.
        /// </summary>
        protected internal byte[] strLabel;
        protected internal int saltSize;
        /// <summary>
        /// Whether this object must release provHandle: true after its own imports, false after
        /// PrepareSymmetricKey, which borrows the caller's context.
        /// </summary>
        protected internal bool ownsProvHandle;
        /// <summary>
        /// Provider type, provider name and container name of the container made by
        /// CreatePrivateKeyContainer; DestroyPrivateKeyContainer needs all three to delete that key
        /// set.
        /// </summary>
        protected internal int keyProviderType;
        protected internal string keyProviderName;
        protected internal string keyContainerName;
        /// <summary>
        /// Names set through properties that override the ones taken from the certificate's
        /// provider info or from the provider table.
        /// </summary>
        protected internal string userProviderName;
        protected internal string userContainerName;
        /// <summary>
        /// PINs as raw bytes; SetProviderPin adds a trailing zero and SetCNGSmartCardPin re-encodes
        /// the signature PIN before handing them to the native calls.
        /// </summary>
        protected internal byte[] keyExchangePin;
        protected internal byte[] signaturePin;
        /// <summary>
        /// For keys held in a container GetIsSecret reports these flags; ImportSecret sets
        /// secretImported, and public imports and Reset clear both.
        /// </summary>
        protected internal bool secretImported;
        protected internal bool secretKeyPresent;
        /// <summary>
        /// Set only by CreatePrivateKeyContainer; imports and Reset delete the container when this
        /// is set and a name is present, while clones always start with false.
        /// </summary>
        protected internal bool containerCreated;
        /// <summary>
        /// Set by Persistentiate; DestroyPrivateKeyContainer then leaves the key set on disk and
        /// only forgets its name.
        /// </summary>
        protected internal bool persistent;
        /// <summary>
        /// Key spec found while acquiring a certificate context and handed back by
        /// ObtainCertificateContext; AcquireKeyContextAES forces it to AT_SIGNATURE.
        /// </summary>
        protected internal uint keySpec;
        /// <summary>
        /// Key spec read by AcquireCertificateContextPub, kept apart from keySpec.
        /// </summary>
        protected internal uint publicKeySpec;
        /// <summary>
        /// Guards ReleaseResources so the handles are released only once.
        /// </summary>
        protected internal bool released;
        /// <summary>
        /// Elliptic-curve domain parameters, created in the constructor before Reset runs, reset by
        /// Reset and freed in ReleaseResources.
        /// </summary>
        protected internal SBECCommon.TElECDomainParameters domainParams;
        /// <summary>
        /// EC flags: the public one is true only while both coordinates are non-empty or after a
        /// GOST point is set, the private one while ecD is non-empty.
        /// </summary>
        protected internal bool ecPublicKeySet;
        protected internal bool ecPrivateKeySet;
        /// <summary>
        /// Public point coordinates, the point as it was encoded, and the private scalar;
        /// GetECCPublicKeyBlob needs both coordinates.
        /// </summary>
        protected internal byte[] ecQX;
        protected internal byte[] ecQY;
        protected internal byte[] ecQ;
        protected internal byte[] ecD;
        /// <summary>
        /// Point-format flags set from the first byte of an EC_Q value or directly by properties;
        /// ecOption is only copied by Clone.
        /// </summary>
        protected internal bool ecCompressPoints;
        protected internal bool ecHybridPoints;
        protected internal bool ecOption;
        /// <summary>
        /// Hash algorithm looked up from the OID given in the HASH_ALGORITHM property.
        /// </summary>
        protected internal int hashAlgorithm;
        /// <summary>
        /// GOST parameter-set OIDs; setting the main one also sets domainParams.CurveOID to the
        /// same array.
        /// </summary>
        protected internal byte[] gostParamSet;
        protected internal byte[] gostDigestParamSet;
        protected internal byte[] gostEncryptionParamSet;

        /// <summary>
        /// Null-safe length, so every size check in this class treats a null array as empty;
        /// LengthOf(null) is 0.
        /// </summary>
        private static int LengthOf(byte[] data)
        {
            return data != null ? data.Length : 0;
        }

        /// <summary>
        /// Compares lengths first, so arrays of different length are unequal without calling
        /// CompareMem; a null and an empty array both count as length 0 in that check.
        /// </summary>
        private static bool SameBytes(byte[] own, byte[] other)
        {
            return LengthOf(other) == LengthOf(own) && SBBufferUtils.__Global.CompareMem(own, 0, other, 0, LengthOf(own));
        }

        /// <summary>
        /// Writes a debug line only when a dumper exists and its level is not ddlNone, tagging it
        /// with this object's id and the given method name.
        /// </summary>
        private void WriteDebug(string methodName, string message)
        {
            var dumper = SBDumper.__Global.Dumper();
            if (dumper != null && dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TElWin32CryptoKey", methodName, message);
        }

        /// <summary>
        /// Walks the provider's table in order and returns the first entry whose U call returns
        /// true for the algorithm, or null when none does; callers turn null into an
        /// unsupported-algorithm error. With FIPS mode on, entries whose S is false are skipped
        /// before U is asked.
        /// </summary>
        private JTM FindProviderInfo(int algorithm)
        {
            SBCryptoProvWin32.TElWin32CryptoProvider provider = FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider;
            // The table is read from the owning provider, cast to the Win32 provider type.
            for (int i = 0; i < provider.FProviderInfos.Count; i++)
            {
                JTM info = provider.FProviderInfos[i] as JTM;
                bool fipsMode = (FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FFIPSMode;
                if (fipsMode && !info.S)
                    continue;
                if (info.U(algorithm, 0, 0, fipsMode))
                    return info;
            }

            return null;
        }

        /// <summary>
        /// Only a certificate-backed key can be loaded here: without a certificate context the
        /// result is false at once. With checkOnly the call only asks whether the key can be
        /// exported.
        /// </summary>
        [SecuritySafeCritical]
        protected internal bool LoadPrivateKey(bool checkOnly = false)
        {
            IntPtr certStore = IntPtr.Zero;
            IntPtr context = GetCertificateContext(ref certStore);
            if (context == IntPtr.Zero)
                return false;

            return LoadPrivateKeyFromContext(context, checkOnly);
        }

        /// <summary>
        /// Returns certContext unchanged; when it is non-zero the CERT_CONTEXT structure behind it
        /// is read so its store handle can be reported through certStore, which is left as passed
        /// otherwise.
        /// </summary>
        [SecuritySafeCritical]
        protected internal IntPtr GetCertificateContext(ref IntPtr certStore)
        {
            IntPtr context = certContext;
            if (context != IntPtr.Zero)
            {
                SBWinCrypt.CERT_CONTEXT certInfo = new SBWinCrypt.CERT_CONTEXT();
                Marshal.PtrToStructure(context, certInfo);
                certStore = certInfo.hCertStore;
            }

            return context;
        }

        /// <summary>
        /// Gets a provider context for the certificate, honouring the caching option, then opens
        /// the user key under the spec the context reported and, if that fails, under the other
        /// spec, exporting the first one found. Each user key is destroyed after export, and the
        /// context is released in finally; a cached context was handed out with an extra reference,
        /// so releasing it here leaves the cache's own reference in place. Returns false when no
        /// context or no user key is found.
        /// </summary>
        [SecuritySafeCritical]
        protected internal bool LoadPrivateKeyFromContext(IntPtr context, bool checkOnly = false)
        {
            IntPtr userKey = IntPtr.Zero;
            bool result = false;
            uint spec = 0u;
            IntPtr prov = IntPtr.Zero;
            IntPtr cngKey = IntPtr.Zero;
            if (ObtainCertificateContext(ref prov, ref spec, ref cngKey, false, GetCacheKeyContexts()))
            {
                // Picks the spec to try second: AT_SIGNATURE gives AT_KEYEXCHANGE, and any other
                // value, AT_KEYEXCHANGE included, gives AT_SIGNATURE.
                uint alternativeSpec = spec == AT_SIGNATURE ? AT_KEYEXCHANGE : AT_SIGNATURE;
                try
                {
                    if (SBWinCrypt.__Global.CryptGetUserKey(prov, spec, ref userKey) != 0u)
                    {
                        try
                        {
                            result = ExportPrivateKeyBlob(prov, userKey, checkOnly);
                        }
                        finally
                        {
                            SBWinCrypt.__Global.CryptDestroyKey(userKey);
                        }
                    }
                    else if (SBWinCrypt.__Global.CryptGetUserKey(prov, alternativeSpec, ref userKey) != 0u)
                    {
                        try
                        {
                            result = ExportPrivateKeyBlob(prov, userKey, checkOnly);
                        }
                        finally
                        {
                            SBWinCrypt.__Global.CryptDestroyKey(userKey);
                        }
                    }
                }
                finally
                {
                    WriteDebug("LoadPrivateKeyFromContext", "Releasing context (9)");
                    // A zero context means nothing was acquired and nothing is released; a
                    // non-zero CNG key selects the CNG release path for the storage provider.
                    if (prov != IntPtr.Zero)
                    {
                        // A CNG key handed out from the cache still belongs to the cache.
                        if (cngKey != IntPtr.Zero)
                        {
                            if (cngKey != cachedCngKeyHandle)
                                SBWinCrypt.__Global.NCryptFreeObject(cngKey);
                            SBCryptoProvWin32.__Global.L().FreeCNGStorageProvider(prov);
                        }
                        else
                            SBWinCrypt.__Global.CryptReleaseContext(prov, 0u);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Uses the two-call CryptExportKey pattern, size first and then data, and parses the
        /// PRIVATEKEYBLOB into an encoded key stored in privateKeyMaterial. Returns false when
        /// either export call fails or the parser reports a non-zero result; with checkOnly it
        /// stops after the size call.
        /// </summary>
        [SecuritySafeCritical]
        protected internal bool ExportPrivateKeyBlob(IntPtr prov, IntPtr userKey, bool checkOnly = false)
        {
            byte[] algIdBytes = null;
            byte[] blob = null;
            IntPtr hash = IntPtr.Zero;
            byte[] password = null;
            SBUtils.__Global.SetLength(ref password, 0);
            bool result = true;
            uint blobSize = 0u;
            IntPtr exportKey = IntPtr.Zero;

            GCHandle handle;
            // For DH keys a hash object is created and fed the bytes of a fixed string, and an
            // algorithm id is written to four bytes and passed with KP_ALGID to CryptSetKeyParam
            // on exportKey; each buffer is pinned only for the duration of its call.
            if (keyAlgorithm == AlgorithmDH)
            {
                SBWinCrypt.__Global.CryptCreateHash(prov, 32798u, IntPtr.Zero, 0u, ref hash);
                password = SBUtils.__Global.BytesOfString("password");
                handle = GCHandle.Alloc(password, GCHandleType.Pinned);
                try
                {
                    SBWinCrypt.__Global.CryptHashData(hash, Marshal.UnsafeAddrOfPinnedArrayElement(password, 0), (uint)LengthOf(password), 0u);
                }
                finally
                {
                    handle.Free();
                }

                uint algId = 26143u;
                // Lays out the 32-bit value little-endian; a value of 0x01020304 would give the
                // bytes 04 03 02 01.
                SBUtils.__Global.SetLength(ref algIdBytes, 4);
                algIdBytes[0] = (byte)(algId & 255u);
                algIdBytes[1] = (byte)((algId >> 8) & 255u);
                algIdBytes[2] = (byte)((algId >> 16) & 255u);
                algIdBytes[3] = (byte)(algId >> 24);
                handle = GCHandle.Alloc(algIdBytes, GCHandleType.Pinned);
                try
                {
                    SBWinCrypt.__Global.CryptSetKeyParam(exportKey, KP_ALGID, Marshal.UnsafeAddrOfPinnedArrayElement(algIdBytes, 0), 0u);
                }
                finally
                {
                    handle.Free();
                }
            }

            // The first call passes no buffer and only fills blobSize; a failure here returns
            // false before anything is allocated.
            if (SBWinCrypt.__Global.CryptExportKey(userKey, exportKey, PRIVATEKEYBLOB, 0u, IntPtr.Zero, ref blobSize) == 0u)
                return false;

            // With checkOnly a non-zero reported size counts as exportable and no key bytes are
            // copied.
            if (checkOnly)
                return blobSize != 0u;

            // The unmanaged buffer comes from the COM task allocator and is freed in finally on
            // every path.
            SBUtils.__Global.SetLength(ref blob, (int)blobSize);
            IntPtr buffer = Marshal.AllocCoTaskMem((int)blobSize);
            try
            {
                // The second call can report a smaller size than the first, so the managed array
                // is resized to the final blobSize before copying.
                if (SBWinCrypt.__Global.CryptExportKey(userKey, exportKey, PRIVATEKEYBLOB, 0u, buffer, ref blobSize) != 0u)
                {
                    int keySize = 0;
                    SBUtils.__Global.SetLength(ref blob, (int)blobSize);
                    Marshal.Copy(buffer, blob, 0, (int)blobSize);
                    byte[] keyData = null;
                    int blobType;
                    // The first parse only measures: it fills keySize, keyData is sized to it, and
                    // the second parse fills the data and returns 0 on success.
                    SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keySize, out blobType);
                    SBUtils.__Global.SetLength(ref keyData, keySize);
                    if (SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keySize, out blobType) == 0)
                        privateKeyMaterial = SBBufferUtils.__Global.CloneArray(keyData);
                    else
                        result = false;
                }
                else
                    result = false;
            }
            finally
            {
                // The managed blob is emptied and the unmanaged buffer freed whether the export
                // succeeded, failed or threw.
                SBUtils.__Global.SetLength(ref blob, 0);
                Marshal.FreeCoTaskMem(buffer);
            }

            return result;
        }

        /// <summary>
        /// Same size-then-data export as ExportPrivateKeyBlob but for PUBLICKEYBLOB and with no
        /// export key; on success the parsed key goes to publicKeyMaterial, and any export or parse
        /// failure gives false.
        /// </summary>
        [SecuritySafeCritical]
        protected internal bool ExportPublicKeyBlob(IntPtr prov, IntPtr userKey)
        {
            byte[] blob = null;
            bool result = true;
            uint blobSize = 0u;
            if (SBWinCrypt.__Global.CryptExportKey(userKey, IntPtr.Zero, PUBLICKEYBLOB, 0u, IntPtr.Zero, ref blobSize) == 0u)
                return false;

            SBUtils.__Global.SetLength(ref blob, (int)blobSize);
            IntPtr buffer = Marshal.AllocCoTaskMem((int)blobSize);
            try
            {
                if (SBWinCrypt.__Global.CryptExportKey(userKey, IntPtr.Zero, PUBLICKEYBLOB, 0u, buffer, ref blobSize) != 0u)
                {
                    int keySize = 0;
                    SBUtils.__Global.SetLength(ref blob, (int)blobSize);
                    Marshal.Copy(buffer, blob, 0, (int)blobSize);
                    byte[] keyData = null;
                    int blobType;
                    SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keySize, out blobType);
                    SBUtils.__Global.SetLength(ref keyData, keySize);
                    if (SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keySize, out blobType) == 0)
                        publicKeyMaterial = SBBufferUtils.__Global.CloneArray(keyData);
                    else
                        result = false;
                }
                else
                    result = false;
            }
            finally
            {
                SBUtils.__Global.SetLength(ref blob, 0);
                Marshal.FreeCoTaskMem(buffer);
            }

            return result;
        }

        /// <summary>
        /// Reopens the certificate's key container through the AES provider type. The container
        /// name comes from userContainerName when set, else from the certificate's
        /// key-provider-info property; the provider name is left null so the default provider of
        /// that type is used, and the property's flags are passed through. keySpec is taken from
        /// the property even when the acquire fails; PINs are set only on success.
        /// </summary>
        [SecuritySafeCritical]
        protected internal bool AcquireCertificateContextAES(ref IntPtr prov)
        {
            WriteDebug("AcquireCertificateContextAES", "Start");
            bool result = false;
            if (certContext == IntPtr.Zero)
                return result;

            uint size = 0u;
            // Size query only: with no buffer the call just writes the needed size, and the second
            // call decides the result.
            SBWinCrypt.__Global.CertGetCertificateContextProperty(certContext, CERT_KEY_PROV_INFO_PROP_ID, IntPtr.Zero, ref size);
            IntPtr info = Marshal.AllocCoTaskMem((int)size);
            try
            {
                if (SBWinCrypt.__Global.CertGetCertificateContextProperty(certContext, CERT_KEY_PROV_INFO_PROP_ID, info, ref size) != 0u)
                {
                    SBWinCrypt._CRYPT_KEY_PROV_INFO provInfo = new SBWinCrypt._CRYPT_KEY_PROV_INFO();
                    Marshal.PtrToStructure(info, provInfo);
                    string container;
                    if (string.IsNullOrEmpty(userContainerName))
                        container = Marshal.PtrToStringUni(provInfo.pwszContainerName);
                    else
                        container = userContainerName;

                    result = SBWinCrypt.__Global.CryptAcquireContext(ref prov, container, null, PROV_RSA_AES, provInfo.dwFlags) != 0u;
                    keySpec = provInfo.dwKeySpec;
                    if (result)
                        AssignPins(prov);
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(info);
            }

            WriteDebug("AcquireCertificateContextAES", result ? "Result=true" : "Result=false");
            return result;
        }

        /// <summary>
        /// Opens keyContainerName with the AES provider type and no flags, and sets keySpec to
        /// AT_SIGNATURE whatever the container holds; PINs are set when the acquire succeeds.
        /// </summary>
        [SecuritySafeCritical]
        protected internal bool AcquireKeyContextAES(ref IntPtr prov)
        {
            WriteDebug("AcquireKeyContextAES", "Start");
            bool result = SBWinCrypt.__Global.CryptAcquireContext(ref prov, keyContainerName, null, PROV_RSA_AES, 0u) != 0u;
            keySpec = AT_SIGNATURE;
            if (result)
                AssignPins(prov);

            WriteDebug("AcquireKeyContextAES", result ? "Result=true" : "Result=false");
            return result;
        }

        /// <summary>
        /// Like AcquireCertificateContextAES, but both container and provider name can come from
        /// the property or the user overrides, the provider type is the property's own, the flags
        /// are zero, and the spec lands in publicKeySpec instead of keySpec.
        /// </summary>
        [SecuritySafeCritical]
        protected internal bool AcquireCertificateContextPub(ref IntPtr prov, bool silent = false)
        {
            WriteDebug("AcquireCertificateContextPub", "Start");
            bool result = false;
            if (certContext == IntPtr.Zero)
                return result;

            uint size = 0u;
            SBWinCrypt.__Global.CertGetCertificateContextProperty(certContext, CERT_KEY_PROV_INFO_PROP_ID, IntPtr.Zero, ref size);
            IntPtr info = Marshal.AllocCoTaskMem((int)size);
            try
            {
                if (SBWinCrypt.__Global.CertGetCertificateContextProperty(certContext, CERT_KEY_PROV_INFO_PROP_ID, info, ref size) != 0u)
                {
                    SBWinCrypt._CRYPT_KEY_PROV_INFO provInfo = new SBWinCrypt._CRYPT_KEY_PROV_INFO();
                    Marshal.PtrToStructure(info, provInfo);
                    string container;
                    if (string.IsNullOrEmpty(userContainerName))
                        container = Marshal.PtrToStringUni(provInfo.pwszContainerName);
                    else
                        container = userContainerName;

                    string provider;
                    if (string.IsNullOrEmpty(userProviderName))
                        provider = Marshal.PtrToStringUni(provInfo.pwszProvName);
                    else
                        provider = userProviderName;

                    result = SBWinCrypt.__Global.CryptAcquireContext(ref prov, container, provider, provInfo.dwProvType, 0u) != 0u;
                    publicKeySpec = provInfo.dwKeySpec;
                    if (result)
                        AssignPins(prov);
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(info);
            }

            WriteDebug("AcquireCertificateContextPub", result ? "Result=true" : "Result=false");
            return result;
        }

        /// <summary>
        /// Hands out a provider context and spec for the certificate's key along one of three
        /// paths. Silent requests, or caching turned off, take the context straight from f without
        /// touching the cache. A filled cache returns cachedProvHandle with one more reference
        /// added, so the caller's release only drops that reference. An empty cache calls f, stores
        /// the result and adds a reference, so both the cache and the caller hold one.
        /// </summary>
        [SecuritySafeCritical]
        protected internal bool ObtainCertificateContext(ref IntPtr prov, ref uint spec, ref IntPtr cngKey, bool silent, bool useCache)
        {
            // Cleared first because callers test it afterwards to choose between CNG and CryptoAPI
            // release.
            cngKey = IntPtr.Zero;
            WriteDebug("ObtainCertificateContext", "Obtaining the certificate context");
            bool result;
            if (silent || !useCache)
            {
                result = f(ref prov, ref cngKey, silent);
                if (result)
                    spec = keySpec;
            }
            else if (cachedProvHandle != IntPtr.Zero)
            {
                prov = cachedProvHandle;
                spec = cachedKeySpec;
                // The reference is added with the API that matches the cached context kind, and
                // for CNG the cached key handle is handed out too.
                if (!IsCNGCachedContext())
                    SBWinCrypt.__Global.CryptContextAddRef(prov, IntPtr.Zero, 0u);
                else
                {
                    cngKey = cachedCngKeyHandle;
                    SBCryptoProvWin32.__Global.L().CNGStorageProviderAddRef(prov);
                }

                result = true;
            }
            else
            {
                result = f(ref prov, ref cngKey, silent);
                // Only a success with a non-zero context is cached; a success with a zero context
                // is returned as it is and spec stays untouched.
                if (result && prov != IntPtr.Zero)
                {
                    spec = keySpec;
                    cachedProvHandle = prov;
                    cachedCngKeyHandle = cngKey;
                    if (!IsCNGCachedContext())
                        SBWinCrypt.__Global.CryptContextAddRef(prov, IntPtr.Zero, 0u);
                    else
                        SBCryptoProvWin32.__Global.L().CNGStorageProviderAddRef(prov);
                    // Remembered so that later cache hits report the same spec without acquiring
                    // again.
                    cachedKeySpec = keySpec;
                }
            }

            return result;
        }

        /// <summary>
        /// Decodes publicKeyMaterial into fields according to Algorithm, doing nothing when the
        /// material is empty or the algorithm is neither RSA nor DSA. On any RSA decode failure the
        /// modulus and exponent are left empty; a DSA value that does not parse empties dsaY.
        /// </summary>
        [SecuritySafeCritical]
        protected internal void ParsePublicKey()
        {
            byte[] extra = null;
            byte[] sizeProbe = null;
            if (LengthOf(publicKeyMaterial) > 0)
            {
                if (Algorithm == AlgorithmRSA)
                {
                    int modulusSize = 0;
                    int exponentSize = 0;
                    // Size probe: passing the same null array for both outputs only fills
                    // modulusSize and exponentSize, which must both be positive before the real
                    // decode.
                    SBRSA.__Global.DecodePublicKey(publicKeyMaterial, ref sizeProbe, ref modulusSize, ref sizeProbe, ref exponentSize, ref extra, rawRsaKey);
                    if (modulusSize <= 0 || exponentSize <= 0)
                    {
                        SBUtils.__Global.SetLength(ref rsaModulus, 0);
                        SBUtils.__Global.SetLength(ref rsaPublicExponent, 0);
                        return;
                    }

                    SBUtils.__Global.SetLength(ref rsaModulus, modulusSize);
                    SBUtils.__Global.SetLength(ref rsaPublicExponent, exponentSize);
                    // On success the arrays are trimmed to the decoded sizes and all components
                    // are passed through NormalizeKeyComponents.
                    if (SBRSA.__Global.DecodePublicKey(publicKeyMaterial, ref rsaModulus, ref modulusSize, ref rsaPublicExponent, ref exponentSize, ref extra, rawRsaKey))
                    {
                        SBUtils.__Global.SetLength(ref rsaModulus, modulusSize);
                        SBUtils.__Global.SetLength(ref rsaPublicExponent, exponentSize);
                        NormalizeKeyComponents();
                    }
                    else
                    {
                        SBUtils.__Global.SetLength(ref rsaModulus, 0);
                        SBUtils.__Global.SetLength(ref rsaPublicExponent, 0);
                    }
                }
                else if (Algorithm == AlgorithmDSA)
                {
                    SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
                    try
                    {
                        bool parsed = false;
                        if (tag.LoadFromBuffer(publicKeyMaterial, 0, LengthOf(publicKeyMaterial)))
                        {
                            // Only a tag with exactly one field that passes CheckType(2, false) is
                            // accepted, and that field's content becomes dsaY.
                            if (tag.Count == 1 && tag.GetField(0).CheckType(2, false))
                            {
                                dsaY = ((SBASN1Tree.TElASN1SimpleTag)tag.GetField(0)).Content;
                                parsed = true;
                            }
                        }

                        if (!parsed)
                            SBUtils.__Global.SetLength(ref dsaY, 0);
                    }
                    finally
                    {
                        // FreeAndNil takes an object by reference, so the tag goes through an
                        // object local and back.
                        object tagObject = tag;
                        SBUtils.__Global.FreeAndNil(ref tagObject);
                        tag = (SBASN1Tree.TElASN1ConstrainedTag)tagObject;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces each of the six RSA and DSA arrays with what R returns for it; ParsePublicKey
        /// calls this after an RSA decode, so the DSA fields also pass through R then.
        /// </summary>
        [SecuritySafeCritical]
        protected internal void NormalizeKeyComponents()
        {
            rsaModulus = SBCryptoProvWin32.__Global.R(rsaModulus);
            rsaPublicExponent = SBCryptoProvWin32.__Global.R(rsaPublicExponent);
            dsaP = SBCryptoProvWin32.__Global.R(dsaP);
            dsaQ = SBCryptoProvWin32.__Global.R(dsaQ);
            dsaG = SBCryptoProvWin32.__Global.R(dsaG);
            dsaY = SBCryptoProvWin32.__Global.R(dsaY);
        }

        /// <summary>
        /// Turns symmetricValue into a CryptoAPI key inside the caller's context, only when
        /// context.L is a symmetric algorithm. It builds a plaintext key blob, imports it, sets IV
        /// and mode on the new key, then stores the key and the context but clears ownsProvHandle
        /// because the context still belongs to the caller. Any previous keyHandle is destroyed
        /// first; a failed import throws with the Win32 error.
        /// </summary>
        [SecuritySafeCritical]
        protected internal void PrepareSymmetricKey(JTr context, int mode, IntPtr prov)
        {
            byte[] blob = null;
            byte[] modeBytes = null;
            if (SBConstants.__Global.IsSymmetricKeyAlgorithm(context.L))
            {
                if (keyHandle != IntPtr.Zero)
                    SBWinCrypt.__Global.CryptDestroyKey(keyHandle);
                keyHandle = IntPtr.Zero;

                // Blob layout: an 8-byte header (type, version, two reserved zero bytes, then
                // context.J as four little-endian bytes in the algorithm field), a 4-byte
                // little-endian key length and the key. A 16-byte key gives a 28-byte blob with
                // bytes 8 to 11 equal to 16, 0, 0, 0.
                int keyLength = LengthOf(symmetricValue);
                SBUtils.__Global.SetLength(ref blob, 12 + keyLength);
                blob[0] = PLAINTEXTKEYBLOB;
                blob[1] = CUR_BLOB_VERSION;
                blob[2] = 0;
                blob[3] = 0;
                blob[4] = (byte)(context.J & 255);
                blob[5] = (byte)((context.J >> 8) & 255);
                blob[6] = (byte)((context.J >> 16) & 255);
                blob[7] = (byte)((context.J >> 24) & 255);
                blob[8] = (byte)(keyLength & 255);
                blob[9] = (byte)((keyLength >> 8) & 255);
                blob[10] = (byte)((keyLength >> 16) & 255);
                blob[11] = (byte)((keyLength >> 24) & 255);
                SBBufferUtils.__Global.SBMove(symmetricValue, 0, blob, 12, keyLength);
                IntPtr importedKey = IntPtr.Zero;
                GCHandle handle = GCHandle.Alloc(blob, GCHandleType.Pinned);
                try
                {
                    if (SBWinCrypt.__Global.CryptImportKey(prov, Marshal.UnsafeAddrOfPinnedArrayElement(blob, 0), (uint)LengthOf(blob), IntPtr.Zero, 0u, ref importedKey) == 0u)
                    {
                        int error = Marshal.GetLastWin32Error();
                        throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88265, error, "Win32 error: {0}", error);
                    }
                }
                finally
                {
                    handle.Free();
                }

                // Modes 5 and 1, and any mode when no IV is held, take the ECB branch with no IV
                // set; mode 2 with a 16-byte IV gets the IV and CBC, while mode 2 with an empty IV
                // gets ECB.
                bool modeWithoutIV = mode == 5 || mode == 1;
                uint cryptMode;
                if (!modeWithoutIV && LengthOf(iv) > 0)
                {
                    handle = GCHandle.Alloc(iv, GCHandleType.Pinned);
                    try
                    {
                        // The IV is passed under the parameter id C and, below, the mode under
                        // grp, each buffer pinned only for its call.
                        SBWinCrypt.__Global.CryptSetKeyParam(importedKey, SBCryptoProvWin32.__Global.C, Marshal.UnsafeAddrOfPinnedArrayElement(iv, 0), 0u);
                    }
                    finally
                    {
                        handle.Free();
                    }

                    // The mode is mapped by GetCryptMode and written as four little-endian bytes.
                    cryptMode = GetCryptMode(mode);
                    SBUtils.__Global.SetLength(ref modeBytes, 4);
                    modeBytes[0] = (byte)(cryptMode & 255u);
                    modeBytes[1] = (byte)((cryptMode >> 8) & 255u);
                    modeBytes[2] = (byte)((cryptMode >> 16) & 255u);
                    modeBytes[3] = (byte)(cryptMode >> 24);
                    handle = GCHandle.Alloc(modeBytes, GCHandleType.Pinned);
                    try
                    {
                        SBWinCrypt.__Global.CryptSetKeyParam(importedKey, SBCryptoProvWin32.__Global.grp, Marshal.UnsafeAddrOfPinnedArrayElement(modeBytes, 0), 0u);
                    }
                    finally
                    {
                        handle.Free();
                    }
                }
                else
                {
                    cryptMode = CRYPT_MODE_ECB;
                    SBUtils.__Global.SetLength(ref modeBytes, 4);
                    modeBytes[0] = (byte)(cryptMode & 255u);
                    modeBytes[1] = (byte)((cryptMode >> 8) & 255u);
                    modeBytes[2] = (byte)((cryptMode >> 16) & 255u);
                    modeBytes[3] = (byte)(cryptMode >> 24);
                    handle = GCHandle.Alloc(modeBytes, GCHandleType.Pinned);
                    try
                    {
                        SBWinCrypt.__Global.CryptSetKeyParam(importedKey, SBCryptoProvWin32.__Global.grp, Marshal.UnsafeAddrOfPinnedArrayElement(modeBytes, 0), 0u);
                    }
                    finally
                    {
                        handle.Free();
                    }
                }

                // The context is stored but not owned, so Reset and the import paths will not
                // release it.
                keyHandle = importedKey;
                provHandle = prov;
                ownsProvHandle = false;
            }
        }

        /// <summary>
        /// Opens a new key set for the given provider and stores its names, releasing the previous
        /// context first if this object owned it. With no container name a random one is made;
        /// inMemory asks for a verify context and empties the name, and since Reset and the imports
        /// only delete named containers, such a container is never deleted by name. The
        /// machine-keyset flag follows the options and a failed acquire throws. Callers set
        /// ownsProvHandle themselves after importing.
        /// </summary>
        [SecuritySafeCritical]
        protected internal void CreatePrivateKeyContainer(int providerType, string providerName, string container = "", bool inMemory = false)
        {
            byte[] random = null;
            if (provHandle != IntPtr.Zero && ownsProvHandle)
            {
                WriteDebug("CreatePrivateKeyContainer", "Releasing context (10)");
                SBWinCrypt.__Global.CryptReleaseContext(provHandle, 0u);
            }

            if (string.IsNullOrEmpty(container))
            {
                // A fresh name is made from sixteen random bytes, converted by BinaryToString and
                // prefixed with SBB.
                SBUtils.__Global.SetLength(ref random, 16);
                SBRandom.__Global.SBRndGenerate(random, 0, LengthOf(random));
                keyContainerName = "SBB" + SBBufferUtils.__Global.BinaryToString(random);
            }
            else
                keyContainerName = container;

            uint flags = CRYPT_NEWKEYSET;
            if (inMemory)
            {
                flags |= CRYPT_VERIFYCONTEXT;
                keyContainerName = "";
            }

            if ((FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FUseLocalMachineAccount)
                flags |= CRYPT_MACHINE_KEYSET;
            WriteDebug("CreatePrivateKeyContainer", "Acquiring context (4), provider=" + providerName + ", container=" + keyContainerName);
            // An empty provider name becomes null, which lets CryptAcquireContext choose the
            // default provider for the type.
            string acquireProviderName = string.IsNullOrEmpty(providerName) ? null : providerName;
            if (SBWinCrypt.__Global.CryptAcquireContext(ref provHandle, keyContainerName, acquireProviderName, (uint)providerType, flags) == 0u)
                throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88266, "Failed to acquire provider context. Provider type: {0}, name: {1}.", providerType, providerName);

            AssignPins(provHandle);
            keyProviderType = providerType;
            keyProviderName = providerName;
            // A new container starts non-persistent, so DestroyPrivateKeyContainer deletes it
            // again unless Persistentiate is called.
            containerCreated = true;
            persistent = false;
        }

        /// <summary>
        /// Releases the owned main context, the cached context and the auxiliary context, then, for
        /// a named container, deletes the key set unless the key is persistent, and forgets the
        /// names. With an empty container name no deletion happens and containerCreated keeps its
        /// value.
        /// </summary>
        [SecuritySafeCritical]
        protected internal void DestroyPrivateKeyContainer()
        {
            IntPtr deleteProv = IntPtr.Zero;
            if (provHandle != IntPtr.Zero && ownsProvHandle)
            {
                WriteDebug("DestroyPrivateKeyContainer", "Releasing context (11)");
                SBWinCrypt.__Global.CryptReleaseContext(provHandle, 0u);
                provHandle = IntPtr.Zero;
            }

            if (cachedProvHandle != IntPtr.Zero)
            {
                WriteDebug("DestroyPrivateKeyContainer", "Releasing context (12)");
                SBWinCrypt.__Global.CryptReleaseContext(cachedProvHandle, 0u);
                cachedProvHandle = IntPtr.Zero;
            }

            if (auxProvHandle != IntPtr.Zero)
            {
                WriteDebug("DestroyPrivateKeyContainer", "Releasing context (13)");
                SBWinCrypt.__Global.CryptReleaseContext(auxProvHandle, 0u);
                auxProvHandle = IntPtr.Zero;
            }

            cachedKeySpec = 0u;
            uint machineFlag;
            // The machine flag selects which key store the deletion looks in, matching the
            // CRYPT_MACHINE_KEYSET choice made when containers are created.
            if ((FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).UseLocalMachineAccount)
                machineFlag = CRYPT_MACHINE_KEYSET;
            else
                machineFlag = 0u;

            if (!string.IsNullOrEmpty(keyContainerName))
            {
                // With CRYPT_DELETEKEYSET the acquire call itself deletes the named key set.
                if (!persistent)
                    SBWinCrypt.__Global.CryptAcquireContext(ref deleteProv, keyContainerName, keyProviderName, (uint)keyProviderType, CRYPT_DELETEKEYSET | machineFlag);

                keyContainerName = "";
                keyProviderName = "";
                containerCreated = false;
            }
        }

        /// <summary>
        /// Re-imports the DSA public key each time a parameter changes, but only once P, Q, G and Y
        /// are all non-empty, so the four properties can be set in any order and the import happens
        /// when the last one arrives. It drops the current key and owned context, deletes a
        /// container made here, builds a DSS public blob and imports it into a new container, after
        /// which this object owns the context and holds no secret.
        /// </summary>
        [SecuritySafeCritical]
        protected internal void UpdateDSAPublicKey()
        {
            byte[] blob = null;
            IntPtr importedKey = IntPtr.Zero;
            try
            {
                if (LengthOf(dsaP) > 0 && LengthOf(dsaQ) > 0 && LengthOf(dsaG) > 0 && LengthOf(dsaY) > 0)
                {
                    if (keyHandle != IntPtr.Zero)
                    {
                        SBWinCrypt.__Global.CryptDestroyKey(keyHandle);
                        keyHandle = IntPtr.Zero;
                    }

                    if (provHandle != IntPtr.Zero && ownsProvHandle)
                    {
                        SBWinCrypt.__Global.CryptReleaseContext(provHandle, 0u);
                        WriteDebug("UpdateDSAPublicKey", "Releasing context (8)");
                    }

                    provHandle = IntPtr.Zero;
                    if (containerCreated && !string.IsNullOrEmpty(keyContainerName))
                        DestroyPrivateKeyContainer();

                    // Throws when no provider in the table handles DSA.
                    JTM providerInfo = FindProviderInfo(AlgorithmDSA);
                    if (providerInfo == null)
                        throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", AlgorithmDSA);
                    int blobSize = 0;
                    SBUtils.__Global.SetLength(ref blob, 0);
                    // Size-then-fill: the first call with an empty array only reports blobSize; a
                    // false result from the second call means the parameters could not be written.
                    SBMSKeyBlob.__Global.WriteMSDSSPublicKeyBlob(dsaP, dsaQ, dsaG, dsaY, ref blob, 0, ref blobSize);
                    SBUtils.__Global.SetLength(ref blob, blobSize);
                    if (!SBMSKeyBlob.__Global.WriteMSDSSPublicKeyBlob(dsaP, dsaQ, dsaG, dsaY, ref blob, 0, ref blobSize))
                        throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                    SBUtils.__Global.SetLength(ref blob, blobSize);

                    // A user-chosen provider name wins over the table entry's gsa; the container
                    // name and in-memory choice come from userContainerName and the options.
                    string providerName;
                    if (!string.IsNullOrEmpty(userProviderName))
                        providerName = userProviderName;
                    else
                        providerName = providerInfo.gsa;
                    // An in-memory container gets no name, so later Reset or re-import calls do
                    // not try to delete it.
                    CreatePrivateKeyContainer(providerInfo.grz, providerName, userContainerName, (FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FStorePublicKeysInMemoryContainers);
                    GCHandle handle = GCHandle.Alloc(blob, GCHandleType.Pinned);
                    uint imported;
                    try
                    {
                        imported = SBWinCrypt.__Global.CryptImportKey(provHandle, Marshal.UnsafeAddrOfPinnedArrayElement(blob, 0), (uint)LengthOf(blob), IntPtr.Zero, 0u, ref importedKey);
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

                    keyHandle = importedKey;
                    ownsProvHandle = true;
                    secretImported = false;
                    secretKeyPresent = false;
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref blob);
            }
        }

        /// <summary>
        /// Caching applies only when the owning provider is the Win32 one; otherwise this returns
        /// false and every certificate access acquires a fresh context.
        /// </summary>
        [SecuritySafeCritical]
        protected internal bool GetCacheKeyContexts()
        {
            if (FCryptoProvider is SBCryptoProvWin32.TElWin32CryptoProvider)
                return ((FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider).Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FCacheKeyContexts;
            else
                return false;
        }

        /// <summary>
        /// Swaps the base full-RSA provider for the enhanced one for keys longer than 1024 bits,
        /// when enhanced providers are enabled and the force or auto option is on. Auto mode checks
        /// the OS: major version 6 or higher, or 5.1 with Service Pack 3; force is consulted only
        /// when auto is off. For a 2048-bit key on version 10.0 with auto on, the enhanced entry is
        /// returned if the table has one; a 1024-bit key keeps the original entry.
        /// </summary>
        [SecuritySafeCritical]
        protected internal JTM SelectProviderInfo(JTM providerInfo, int keyBits)
        {
            JTM result = providerInfo;
            SBCryptoProvWin32.TElWin32CryptoProviderOptions options = FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions;
            if (keyBits > 1024 && (options.FForceEnhancedCSPForLongKeys || options.FAutoSelectEnhancedCSP) && options.FUseEnhancedCSP)
                if (providerInfo.grz == PROV_RSA_FULL && providerInfo.gsa == "Microsoft Base Cryptographic Provider v1.0")
                {
                    bool useEnhanced = false;
                    if (options.FAutoSelectEnhancedCSP)
                    {
                        uint major = (uint)Environment.OSVersion.Version.Major;
                        uint minor = (uint)Environment.OSVersion.Version.Minor;
                        bool servicePack3 = Environment.OSVersion.ServicePack.Contains("Service Pack 3");
                        if (major >= 6u)
                            useEnhanced = true;
                        if (major == 5u && minor == 1u && servicePack3)
                            useEnhanced = true;
                    }
                    else if (options.FForceEnhancedCSPForLongKeys)
                        useEnhanced = true;

                    if (useEnhanced)
                    {
                        SBCryptoProvWin32.TElWin32CryptoProvider provider = FCryptoProvider as SBCryptoProvWin32.TElWin32CryptoProvider;
                        // The first table entry of full-RSA type with the enhanced provider's name
                        // is taken; if none is listed the original entry is returned.
                        for (int i = 0; i < provider.FProviderInfos.Count; i++)
                        {
                            JTM candidate = provider.FProviderInfos[i] as JTM;
                            if (candidate.grz == PROV_RSA_FULL && candidate.gsa == "Microsoft Enhanced Cryptographic Provider v1.0")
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
        /// Runs at most once: Reset releases the handles and the domain parameters are freed, and
        /// released is set in finally so a throw from Reset does not lead to a second attempt.
        /// </summary>
        [SecuritySafeCritical]
        protected internal void ReleaseResources()
        {
            if (!released)
            {
                try
                {
                    Reset();
                    object parameters = domainParams;
                    SBUtils.__Global.FreeAndNil(ref parameters);
                    domainParams = (SBECCommon.TElECDomainParameters)parameters;
                }
                finally
                {
                    released = true;
                }
            }
        }

        /// <summary>
        /// Sends each non-empty stored PIN to the given context; the signature PIN also goes to the
        /// CNG key when cngKeyHandle is set, even if the context is zero. The acquire paths call
        /// this after success so a new context gets the PINs set earlier.
        /// </summary>
        [SecuritySafeCritical]
        protected internal void AssignPins(IntPtr prov)
        {
            if (LengthOf(keyExchangePin) > 0 && prov != IntPtr.Zero)
                SetProviderPin(prov, PP_KEYEXCHANGE_PIN, keyExchangePin);

            if (LengthOf(signaturePin) > 0)
            {
                if (prov != IntPtr.Zero)
                    SetProviderPin(prov, PP_SIGNATURE_PIN, signaturePin);
                if (cngKeyHandle != IntPtr.Zero)
                    SetCNGSmartCardPin(prov, cngKeyHandle, signaturePin);
            }
        }

        /// <summary>
        /// Reset relies on this being checked before cngKeyHandle is cleared, which is why it
        /// releases the context before freeing the CNG key.
        /// </summary>
        protected internal bool IsCNGKeyContext()
        {
            return provHandle != IntPtr.Zero && cngKeyHandle != IntPtr.Zero;
        }

        /// <summary>
        /// Same test for the cached pair; Reset releases cachedProvHandle before freeing
        /// cachedCngKeyHandle so this still sees both.
        /// </summary>
        protected internal bool IsCNGCachedContext()
        {
            return cachedProvHandle != IntPtr.Zero && cachedCngKeyHandle != IntPtr.Zero;
        }

        /// <summary>
        /// For algorithms where a(keyAlgorithm) is true the key is public only with a set point or
        /// a CNG key; every other algorithm reports true even with no material.
        /// </summary>
        [SecuritySafeCritical]
        protected internal override bool GetIsPublic()
        {
            if (SBCryptoProvWin32.__Global.a(keyAlgorithm))
                return ecPublicKeySet || cngKeyHandle != IntPtr.Zero;
            else
                return true;
        }

        /// <summary>
        /// Decides by where the key lives. A certificate key is probed with a call to f with silent
        /// set, bypassing the cache: a CryptoAPI context counts as secret if either key spec opens
        /// a user key, a CNG context always counts, and a success with a zero context counts too. A
        /// container key uses the import flags, a lone CNG key is secret if its usage allows
        /// signing or decrypting, and anything else is not secret.
        /// </summary>
        [SecuritySafeCritical]
        protected internal override bool GetIsSecret()
        {
            IntPtr userKey = IntPtr.Zero;
            uint resultSize = 0u;
            byte[] usageBytes = null;
            bool result;
            if (certContext != IntPtr.Zero)
            {
                IntPtr prov = IntPtr.Zero;
                IntPtr cngKey = IntPtr.Zero;
                if (f(ref prov, ref cngKey, true))
                {
                    if (prov != IntPtr.Zero)
                    {
                        if (cngKey == IntPtr.Zero)
                        {
                            try
                            {
                                // The || skips the key-exchange lookup when the signature key is
                                // found; whichever key was opened is destroyed at once.
                                result = SBWinCrypt.__Global.CryptGetUserKey(prov, AT_SIGNATURE, ref userKey) != 0u || SBWinCrypt.__Global.CryptGetUserKey(prov, AT_KEYEXCHANGE, ref userKey) != 0u;
                                if (result)
                                    SBWinCrypt.__Global.CryptDestroyKey(userKey);
                            }
                            finally
                            {
                                WriteDebug("GetIsSecret", "Releasing context (1)");
                                SBWinCrypt.__Global.CryptReleaseContext(prov, 0u);
                            }
                        }
                        else
                        {
                            // The CNG key and storage provider came from the non-cached acquire,
                            // so both are freed here.
                            result = true;
                            SBWinCrypt.__Global.NCryptFreeObject(cngKey);
                            SBCryptoProvWin32.__Global.L().FreeCNGStorageProvider(prov);
                        }
                    }
                    else
                        result = true;
                }
                else
                    result = false;
            }
            else if (keyHandle != IntPtr.Zero && !string.IsNullOrEmpty(keyContainerName))
                result = secretImported || secretKeyPresent;
            else if (cngKeyHandle != IntPtr.Zero)
            {
                result = false;
                SBUtils.__Global.SetLength(ref usageBytes, 4);
                GCHandle handle = GCHandle.Alloc(usageBytes, GCHandleType.Pinned);
                int status;
                try
                {
                    // Reads the four-byte key-usage value into a pinned buffer.
                    status = (int)SBWinCrypt.__Global.NCryptGetProperty(cngKeyHandle, "Key Usage", Marshal.UnsafeAddrOfPinnedArrayElement(usageBytes, 0), 4u, ref resultSize, 0u);
                }
                finally
                {
                    handle.Free();
                }

                uint usage = SBBufferUtils.__Global.GetDWordFromByteArrayLE(usageBytes, 0);
                // The usage is only used when the call returned status 0; usage 3 or 1 gives true,
                // usage 0 gives false.
                if (status == 0)
                {
                    if ((usage & NCRYPT_ALLOW_SIGNING_FLAG) == NCRYPT_ALLOW_SIGNING_FLAG || (usage & NCRYPT_ALLOW_DECRYPT_FLAG) == NCRYPT_ALLOW_DECRYPT_FLAG)
                        result = true;
                }
            }
            else
                result = false;

            return result;
        }

        /// <summary>
        /// Material already held means exportable; otherwise the certificate key is probed with a
        /// size-only export, which gives false when no certificate is set.
        /// </summary>
        [SecuritySafeCritical]
        protected internal override bool GetIsExportable()
        {
            if (LengthOf(privateKeyMaterial) > 0)
                return true;
            else
                return LoadPrivateKey(true);
        }

        /// <summary>
        /// Fixed answers: persistent and valid are always true, and there is no key container
        /// object.
        /// </summary>
        [SecuritySafeCritical]
        protected internal override bool GetIsPersistent() => true;

        [SecuritySafeCritical]
        protected internal override bool GetIsValid() => true;

        [SecuritySafeCritical]
        protected internal override int GetAlgorithm() => keyAlgorithm;

        [SecuritySafeCritical]
        protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer() => null;

        /// <summary>
        /// Modes are not stored on this key; PrepareSymmetricKey receives its mode as an argument.
        /// </summary>
        [SecuritySafeCritical]
        protected internal override int GetMode() => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");

        [SecuritySafeCritical]
        protected internal override void SetMode(int value) => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");

        /// <summary>
        /// Returns the stored array itself, not a copy.
        /// </summary>
        [SecuritySafeCritical]
        protected internal override byte[] GetIV() => iv;

        /// <summary>
        /// Applies the IV to a live key only when one exists and the IV has at least 8 bytes, and
        /// stores a copy in every case. A 4-byte IV is stored but not applied to the current key;
        /// PrepareSymmetricKey applies any non-empty IV when it next builds the key.
        /// </summary>
        [SecuritySafeCritical]
        protected internal override void SetIV(byte[] value)
        {
            if (keyHandle != IntPtr.Zero && LengthOf(value) >= 8)
            {
                GCHandle handle = GCHandle.Alloc(value, GCHandleType.Pinned);
                try
                {
                    SBWinCrypt.__Global.CryptSetKeyParam(keyHandle, SBCryptoProvWin32.__Global.C, Marshal.UnsafeAddrOfPinnedArrayElement(value, 0), 0u);
                }
                finally
                {
                    handle.Free();
                }
            }

            // The copy is kept even when the IV was not applied, so a later PrepareSymmetricKey
            // can use it.
            iv = SBBufferUtils.__Global.CloneArray(value);
        }

        /// <summary>
        /// GetValue hands out the stored array itself, while SetValue keeps a copy of the caller's
        /// array.
        /// </summary>
        [SecuritySafeCritical]
        protected internal override byte[] GetValue() => symmetricValue;

        [SecuritySafeCritical]
        protected internal override void SetValue(byte[] value) => symmetricValue = SBBufferUtils.__Global.CloneArray(value);

        /// <summary>
        /// Copies the PIN into a buffer one byte longer so it ends with a zero byte; a 4-byte PIN
        /// goes out as 5 bytes. The buffer stays pinned only during CryptSetProvParam.
        /// </summary>
        [SecurityCritical]
        protected internal void SetProviderPin(IntPtr prov, uint param, byte[] pin)
        {
            byte[] buffer = null;
            SBUtils.__Global.SetLength(ref buffer, LengthOf(pin) + 1);
            SBBufferUtils.__Global.SBMove(pin, 0, buffer, 0, LengthOf(pin));
            buffer[LengthOf(buffer) - 1] = 0;
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                SBWinCrypt.__Global.CryptSetProvParam(prov, param, Marshal.UnsafeAddrOfPinnedArrayElement(buffer, 0), 0u);
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// Sends the signature PIN to a CNG key as the SmartCardPin property, but only when a key
        /// is given and the provider's options enable smart-card PINs. The stored UTF-8 PIN is
        /// decoded, re-encoded as a wide string and followed by two zero bytes as terminator.
        /// </summary>
        [SecurityCritical]
        protected internal void SetCNGSmartCardPin(IntPtr prov, IntPtr cngKey, byte[] pin)
        {
            if (cngKey == IntPtr.Zero)
                return;
            if (FCryptoProvider == null || !(FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FAssignSmartCardPins)
                return;
            string pinText = SBStrUtils.__Global.UTF8ToStr(pin);
            byte[] pinBytes = SBBufferUtils.__Global.SBConcatArrays(SBStrUtils.__Global.StrToWideStr(pinText), (byte)0, (byte)0);
            GCHandle handle = GCHandle.Alloc(pinBytes, GCHandleType.Pinned);
            try
            {
                SBWinCrypt.__Global.NCryptSetProperty(cngKey, "SmartCardPin", Marshal.UnsafeAddrOfPinnedArrayElement(pinBytes, 0), (uint)LengthOf(pinBytes), 0u);
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// Releases resources only for an explicit dispose that has not run before, and
        /// base.Dispose runs in finally even if the release throws; with disposing false nothing is
        /// done here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (!FDisposed && !released)
                        ReleaseResources();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        /// <summary>
        /// No string form of the handle is given.
        /// </summary>
        protected internal override string GetKeyHandle()
        {
            return null;
        }

        /// <summary>
        /// Handles are zeroed before Reset because Reset frees any non-zero handle it finds, and
        /// domainParams must exist first because Reset resets it; ownsProvHandle starts true.
        /// </summary>
        public Win32CryptoKey(SBCryptoProv.TElCustomCryptoProvider provider)
        : base(provider)
        {
            certContext = IntPtr.Zero;
            keyHandle = IntPtr.Zero;
            provHandle = IntPtr.Zero;
            ownsProvHandle = true;
            containerCreated = false;
            cachedProvHandle = IntPtr.Zero;
            auxProvHandle = IntPtr.Zero;
            cachedKeySpec = 0u;
            cachedCngKeyHandle = IntPtr.Zero;
            cngKeyHandle = IntPtr.Zero;
            released = false;
            domainParams = new SBECCommon.TElECDomainParameters();
            this.Reset();
        }

        /// <summary>
        /// Releases native resources in a fixed order, then clears the state to an empty key of
        /// unknown algorithm. The main and cached contexts are freed with the API that matches
        /// their kind, decided while their CNG key handles are still set. A provider context that
        /// is not owned is only forgotten. A container this object created is deleted unless
        /// persistent.
        /// </summary>
        [SecuritySafeCritical]
        public override void Reset()
        {
            if (certContext != IntPtr.Zero)
            {
                SBWinCrypt.__Global.CertFreeCertificateContext(certContext);
                certContext = IntPtr.Zero;
            }

            if (keyHandle != IntPtr.Zero)
            {
                SBWinCrypt.__Global.CryptDestroyKey(keyHandle);
                keyHandle = IntPtr.Zero;
            }

            if (provHandle != IntPtr.Zero)
            {
                if (ownsProvHandle)
                {
                    WriteDebug("Reset", "Releasing context (3)");
                    if (IsCNGKeyContext())
                        SBCryptoProvWin32.__Global.L().FreeCNGStorageProvider(provHandle);
                    else
                        SBWinCrypt.__Global.CryptReleaseContext(provHandle, 0u);
                }

                provHandle = IntPtr.Zero;
            }

            if (cngKeyHandle != IntPtr.Zero)
            {
                SBWinCrypt.__Global.NCryptFreeObject(cngKeyHandle);
                cngKeyHandle = IntPtr.Zero;
            }

            // The cached context holds its own reference, so it is released regardless of
            // ownsProvHandle.
            if (cachedProvHandle != IntPtr.Zero)
            {
                WriteDebug("Reset", "Releasing context (4)");
                if (IsCNGCachedContext())
                    SBCryptoProvWin32.__Global.L().FreeCNGStorageProvider(cachedProvHandle);
                else
                    SBWinCrypt.__Global.CryptReleaseContext(cachedProvHandle, 0u);
                cachedProvHandle = IntPtr.Zero;
            }

            if (cachedCngKeyHandle != IntPtr.Zero)
            {
                SBWinCrypt.__Global.NCryptFreeObject(cachedCngKeyHandle);
                cachedCngKeyHandle = IntPtr.Zero;
            }

            // The auxiliary context is released with CryptReleaseContext whenever it is set.
            if (auxProvHandle != IntPtr.Zero)
            {
                WriteDebug("Reset", "Releasing context (5)");
                SBWinCrypt.__Global.CryptReleaseContext(auxProvHandle, 0u);
                auxProvHandle = IntPtr.Zero;
            }

            cachedKeySpec = 0u;
            // By now the contexts are zero, so DestroyPrivateKeyContainer only deletes the key
            // set.
            if (containerCreated && !string.IsNullOrEmpty(keyContainerName))
                DestroyPrivateKeyContainer();
            keyContainerName = "";
            userContainerName = "";
            userProviderName = "";
            // Material, names, PINs, EC and GOST values and the label are emptied; symmetricValue
            // and iv are not touched by Reset.
            SBUtils.__Global.SetLength(ref privateKeyMaterial, 0);
            SBUtils.__Global.SetLength(ref publicKeyMaterial, 0);
            rawRsaKey = false;
            keyAlgorithm = AlgorithmUnknown;
            certContext = IntPtr.Zero;
            keyHandle = IntPtr.Zero;
            provHandle = IntPtr.Zero;
            secretImported = false;
            secretKeyPresent = false;
            persistent = false;
            SBUtils.__Global.SetLength(ref keyExchangePin, 0);
            SBUtils.__Global.SetLength(ref signaturePin, 0);
            domainParams.Reset();
            ecPublicKeySet = false;
            ecPrivateKeySet = false;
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
        /// Symmetric keys get bits/8 random bytes after a Reset that keeps the algorithm; 128 bits
        /// gives 16 bytes, and 129 bits also 16 because the shift drops the remainder. RSA
        /// generation is delegated to D; other algorithms throw.
        /// </summary>
        [SecuritySafeCritical]
        public override void Generate(int bits, SBCryptoProv.TElCPParameters parameters = null, SBTypes.TSBProgressFunc progressFunc = null, object data = null)
        {
            if (SBConstants.__Global.IsSymmetricKeyAlgorithm(keyAlgorithm))
            {
                int algorithm = keyAlgorithm;
                this.Reset();
                keyAlgorithm = algorithm;
                // SetLength sizes the array to whole bytes and SBRndGenerate fills all of it.
                SBUtils.__Global.SetLength(ref symmetricValue, bits >> 3);
                SBRandom.__Global.SBRndGenerate(symmetricValue, 0, LengthOf(symmetricValue));
            }
            else if (keyAlgorithm == AlgorithmRSA)
                D(bits, parameters);
            else
                throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");
        }

        /// <summary>
        /// Changing the algorithm of an existing key is not supported.
        /// </summary>
        [SecuritySafeCritical]
        public override void ChangeAlgorithm(int algorithm) => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");

        /// <summary>
        /// Copies size bytes from offset into publicKeyMaterial, drops the current key, any owned
        /// context and a container made here, and clears the secret flags. RSA material is then
        /// imported through ImportRSAPublicKey and EC material goes through the EC_Q property.
        /// ParsePublicKey runs last, so its decoded RSA values replace those ImportRSAPublicKey
        /// stored, and for DSA it only fills dsaY without importing.
        /// </summary>
        [SecuritySafeCritical]
        public override void ImportPublic(byte[] buffer, int offset, int size, SBCryptoProv.TElCPParameters parameters = null)
        {
            // The material is copied first so ParsePublicKey at the end can decode it.
            SBUtils.__Global.SetLength(ref publicKeyMaterial, size);
            SBBufferUtils.__Global.SBMove(buffer, offset, publicKeyMaterial, 0, LengthOf(publicKeyMaterial));
            if (keyHandle != IntPtr.Zero)
            {
                SBWinCrypt.__Global.CryptDestroyKey(keyHandle);
                keyHandle = IntPtr.Zero;
            }

            if (provHandle != IntPtr.Zero && ownsProvHandle)
            {
                WriteDebug("ImportPublic", "Releasing context (6)");
                SBWinCrypt.__Global.CryptReleaseContext(provHandle, 0u);
            }

            provHandle = IntPtr.Zero;
            if (containerCreated && !string.IsNullOrEmpty(keyContainerName))
                DestroyPrivateKeyContainer();
            secretImported = false;
            secretKeyPresent = false;
            // RSA material also becomes a CryptoAPI key in a new container; EC material is decoded
            // into coordinates by SetKeyProp.
            if (keyAlgorithm == AlgorithmRSA)
                ImportRSAPublicKey(buffer, offset, size);
            else if (SBCryptoProvWin32.__Global.a(keyAlgorithm))
                this.SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, publicKeyMaterial);

            ParsePublicKey();
        }

        /// <summary>
        /// Symmetric input is decoded by InternalImportPublic into algorithm, value and IV, which
        /// then go through SetValue and SetIV. Other algorithms keep the raw bytes, drop the
        /// current key, any owned context and a container made here, and import RSA or DSA into a
        /// new container. Temporary arrays are released in finally.
        /// </summary>
        [SecuritySafeCritical]
        public override void ImportSecret(byte[] buffer, int offset, int size, SBCryptoProv.TElCPParameters parameters = null)
        {
            int algorithm = 0;
            byte[] value = null;
            byte[] importedIV = null;
            try
            {
                if (SBConstants.__Global.IsSymmetricKeyAlgorithm(keyAlgorithm))
                {
                    InternalImportPublic(buffer, offset, size, ref algorithm, ref value, ref importedIV);
                    keyAlgorithm = algorithm;
                    this.SetValue(value);
                    this.SetIV(importedIV);
                }
                else
                {
                    // The raw private bytes are kept as given, which is what ExportSecret later
                    // returns.
                    SBUtils.__Global.SetLength(ref privateKeyMaterial, size);
                    SBBufferUtils.__Global.SBMove(buffer, offset, privateKeyMaterial, 0, LengthOf(privateKeyMaterial));
                    if (keyHandle != IntPtr.Zero)
                    {
                        SBWinCrypt.__Global.CryptDestroyKey(keyHandle);
                        keyHandle = IntPtr.Zero;
                    }

                    if (provHandle != IntPtr.Zero && ownsProvHandle)
                    {
                        WriteDebug("ImportSecret", "Releasing context (7)");
                        SBWinCrypt.__Global.CryptReleaseContext(provHandle, 0u);
                    }

                    provHandle = IntPtr.Zero;
                    if (containerCreated && !string.IsNullOrEmpty(keyContainerName))
                        DestroyPrivateKeyContainer();
                    // The RSA key is imported into a new container, neither exportable nor
                    // user-protected.
                    if (keyAlgorithm == AlgorithmRSA)
                        ImportRSAPrivateKey(buffer, offset, size, false, false, false);
                    else if (keyAlgorithm == AlgorithmDSA)
                        ImportDSAPrivateKey(buffer, offset, size);

                    // Set only after the import returns, so a throwing import leaves it false;
                    // algorithms other than RSA and DSA also reach this line.
                    secretImported = true;
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArrays(ref value, ref importedIV);
            }
        }

        /// <summary>
        /// Uses the framework's size protocol: a zero size or null buffer only reports the needed
        /// length, a large enough size copies the data and sets size to what was written, and a
        /// smaller one throws. With 270 bytes of material, size 300 copies 270 and returns 270,
        /// while size 100 throws. Symmetric keys are encoded by InternalExportPublic instead.
        /// </summary>
        [SecuritySafeCritical]
        public override void ExportPublic(ref byte[] buffer, int offset, ref int size, SBCryptoProv.TElCPParameters parameters = null)
        {
            if (SBConstants.__Global.IsSymmetricKeyAlgorithm(keyAlgorithm))
                InternalExportPublic(keyAlgorithm, symmetricValue, iv, ref buffer, offset, ref size);
            else if (size == 0 || buffer == null)
                size = LengthOf(publicKeyMaterial);
            else if (size >= LengthOf(publicKeyMaterial))
            {
                size = LengthOf(publicKeyMaterial);
                SBBufferUtils.__Global.SBMove(publicKeyMaterial, 0, buffer, offset, size);
            }
            else
                throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88080, "Buffer too small");
        }

        /// <summary>
        /// Checks IsExportable first, which may probe the certificate, and loads the private key
        /// when none is held; then the same size protocol as ExportPublic applies. A key that
        /// cannot be exported yields size 0 without throwing.
        /// </summary>
        [SecuritySafeCritical]
        public override void ExportSecret(ref byte[] buffer, int offset, ref int size, SBCryptoProv.TElCPParameters parameters = null)
        {
            if (IsExportable)
            {
                if (LengthOf(privateKeyMaterial) == 0)
                    LoadPrivateKey(false);
                if (size == 0 || buffer == null)
                    size = LengthOf(privateKeyMaterial);
                else if (size >= LengthOf(privateKeyMaterial))
                {
                    size = LengthOf(privateKeyMaterial);
                    SBBufferUtils.__Global.SBMove(privateKeyMaterial, 0, buffer, offset, size);
                }
                else
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88080, "Buffer too small");
            }
            else
                size = 0;
        }

        /// <summary>
        /// Decodes an RSA private key from a copy of the input slice in two passes, builds a
        /// private key blob and imports it. Unless reuseContext is set, a provider for RSA is
        /// picked, possibly swapped for the enhanced one by key length, and a new randomly named
        /// container is opened on disk; with reuseContext the blob goes into the current provHandle
        /// and ownership stays as it was. CRYPT_EXPORTABLE and CRYPT_USER_PROTECTED are added on
        /// request, and all temporaries are released in finally.
        /// </summary>
        [SecuritySafeCritical]
        public void ImportRSAPrivateKey(byte[] buffer, int offset, int size, bool reuseContext = false, bool userProtected = false, bool exportable = false)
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
            IntPtr importedKey = IntPtr.Zero;
            try
            {
                int modulusSize = 0;
                // The first decode only fills the size variables; after every array is sized, the
                // second decode fills them, and a false result means the input is not a valid RSA
                // key.
                SBRSA.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(buffer, offset, size), ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref prime1, ref prime1Size, ref prime2, ref prime2Size, ref exponent1, ref exponent1Size, ref exponent2, ref exponent2Size, ref coefficient, ref coefficientSize);
                SBUtils.__Global.SetLength(ref modulus, modulusSize);
                SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
                SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
                SBUtils.__Global.SetLength(ref prime1, prime1Size);
                SBUtils.__Global.SetLength(ref prime2, prime2Size);
                SBUtils.__Global.SetLength(ref exponent1, exponent1Size);
                SBUtils.__Global.SetLength(ref exponent2, exponent2Size);
                SBUtils.__Global.SetLength(ref coefficient, coefficientSize);
                if (!SBRSA.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(buffer, offset, size), ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref prime1, ref prime1Size, ref prime2, ref prime2Size, ref exponent1, ref exponent1Size, ref exponent2, ref exponent2Size, ref coefficient, ref coefficientSize))
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                SBUtils.__Global.SetLength(ref modulus, modulusSize);
                SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);

                // The bit count feeds SelectProviderInfo: a value above 1024 can move the import
                // to the enhanced provider.
                int keyBits = SBBufferUtils.__Global.BufferBitCount(modulus, 0, LengthOf(modulus));
                if (!reuseContext)
                {
                    JTM providerInfo = FindProviderInfo(AlgorithmRSA);
                    if (providerInfo == null)
                        throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", AlgorithmRSA);
                    providerInfo = SelectProviderInfo(providerInfo, keyBits);
                    // The container gets a random name and lives on disk, since inMemory is false.
                    CreatePrivateKeyContainer(providerInfo.grz, providerInfo.gsa, "", false);
                }

                int blobSize = 0;
                SBUtils.__Global.SetLength(ref blob, 0);
                // Same size-then-fill pattern as the decode, on another copy of the input.
                SBMSKeyBlob.__Global.WriteMSKeyBlob(SBBufferUtils.__Global.CloneArray(buffer, offset, size), ref blob, ref blobSize, 1);
                SBUtils.__Global.SetLength(ref blob, blobSize);
                if (!SBMSKeyBlob.__Global.WriteMSKeyBlob(SBBufferUtils.__Global.CloneArray(buffer, offset, size), ref blob, ref blobSize, 1))
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                SBUtils.__Global.SetLength(ref blob, blobSize);
                uint flags = 0u;
                if (exportable)
                    flags |= CRYPT_EXPORTABLE;
                if (userProtected)
                    flags |= CRYPT_USER_PROTECTED;
                GCHandle handle = GCHandle.Alloc(blob, GCHandleType.Pinned);
                uint imported;
                try
                {
                    imported = SBWinCrypt.__Global.CryptImportKey(provHandle, Marshal.UnsafeAddrOfPinnedArrayElement(blob, 0), (uint)LengthOf(blob), IntPtr.Zero, flags, ref importedKey);
                }
                finally
                {
                    handle.Free();
                }

                // The Win32 error is read right after the failed import so no later call replaces
                // it.
                if (imported == 0u)
                {
                    int error = Marshal.GetLastWin32Error();
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88265, error, "Win32 error: {0}", error);
                }

                keyHandle = importedKey;
                // Ownership is taken only when this method opened the context itself.
                if (!reuseContext)
                    ownsProvHandle = true;
                rsaModulus = SBBufferUtils.__Global.CloneArray(modulus);
                rsaPublicExponent = SBBufferUtils.__Global.CloneArray(publicExponent);
            }
            finally
            {
                SBUtils.__Global.ReleaseArrays(ref blob, ref modulus, ref publicExponent, ref privateExponent, ref prime1, ref prime2, ref exponent1, ref exponent2, ref coefficient);
            }
        }

        /// <summary>
        /// Decodes a DSA private key in two passes, always opens a new container for the first
        /// provider that handles DSA, builds and imports the private key blob, then owns the
        /// context and keeps P, Q, G and Y; the private value is released with the other
        /// temporaries in finally.
        /// </summary>
        [SecuritySafeCritical]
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
            IntPtr importedKey = IntPtr.Zero;
            try
            {
                int pSize = 0;
                SBDSA.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(buffer, offset, size), p, ref pSize, ref q, ref qSize, ref g, ref gSize, ref y, ref ySize, ref x, ref xSize);
                SBUtils.__Global.SetLength(ref p, pSize);
                SBUtils.__Global.SetLength(ref q, qSize);
                SBUtils.__Global.SetLength(ref g, gSize);
                SBUtils.__Global.SetLength(ref y, ySize);
                SBUtils.__Global.SetLength(ref x, xSize);
                if (!SBDSA.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(buffer, offset, size), p, ref pSize, ref q, ref qSize, ref g, ref gSize, ref y, ref ySize, ref x, ref xSize))
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                SBUtils.__Global.SetLength(ref p, pSize);
                SBUtils.__Global.SetLength(ref q, qSize);
                SBUtils.__Global.SetLength(ref g, gSize);
                SBUtils.__Global.SetLength(ref y, ySize);
                SBUtils.__Global.SetLength(ref x, xSize);

                JTM providerInfo = FindProviderInfo(AlgorithmDSA);
                if (providerInfo == null)
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", AlgorithmDSA);
                // The container gets a random name and lives on disk, like the RSA private import.
                CreatePrivateKeyContainer(providerInfo.grz, providerInfo.gsa, "", false);
                int blobSize = 0;
                SBUtils.__Global.SetLength(ref blob, 0);
                SBMSKeyBlob.__Global.WriteMSKeyBlob(SBBufferUtils.__Global.CloneArray(buffer, offset, size), ref blob, ref blobSize, 2);
                SBUtils.__Global.SetLength(ref blob, blobSize);
                if (!SBMSKeyBlob.__Global.WriteMSKeyBlob(SBBufferUtils.__Global.CloneArray(buffer, offset, size), ref blob, ref blobSize, 2))
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                SBUtils.__Global.SetLength(ref blob, blobSize);
                GCHandle handle = GCHandle.Alloc(blob, GCHandleType.Pinned);
                uint imported;
                try
                {
                    imported = SBWinCrypt.__Global.CryptImportKey(provHandle, Marshal.UnsafeAddrOfPinnedArrayElement(blob, 0), (uint)LengthOf(blob), IntPtr.Zero, 0u, ref importedKey);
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

                keyHandle = importedKey;
                ownsProvHandle = true;
                dsaP = SBBufferUtils.__Global.CloneArray(p);
                dsaQ = SBBufferUtils.__Global.CloneArray(q);
                dsaG = SBBufferUtils.__Global.CloneArray(g);
                dsaY = SBBufferUtils.__Global.CloneArray(y);
            }
            finally
            {
                SBUtils.__Global.ReleaseArrays(ref blob, ref p, ref q, ref g, ref y, ref x);
            }
        }

        /// <summary>
        /// Decodes an RSA public key and imports it as a public key blob into a new container whose
        /// provider and name follow the user overrides, in memory when the options say so. The
        /// result keeps the context owned and stores copies of modulus and exponent.
        /// </summary>
        [SecuritySafeCritical]
        public void ImportRSAPublicKey(byte[] buffer, int offset, int size)
        {
            byte[] modulus = null;
            byte[] exponent = null;
            byte[] blob = null;
            IntPtr importedKey = IntPtr.Zero;
            byte[] extra = null;
            byte[] encodedKey = null;
            try
            {
                int modulusSize = 0;
                int exponentSize = 0;
                SBRSA.__Global.DecodePublicKey(SBBufferUtils.__Global.CloneArray(buffer, offset, size), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref extra, true);
                SBUtils.__Global.SetLength(ref modulus, modulusSize);
                SBUtils.__Global.SetLength(ref exponent, exponentSize);
                // The first decode uses the raw flag; if it fails, the key is decoded with the
                // flag off and re-encoded with it on, so encodedKey always has the form the first
                // attempt accepts, and if it succeeds a copy of the input slice is used as is.
                if (!SBRSA.__Global.DecodePublicKey(SBBufferUtils.__Global.CloneArray(buffer, offset, size), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref extra, true))
                {
                    modulusSize = 0;
                    exponentSize = 0;
                    SBRSA.__Global.DecodePublicKey(SBBufferUtils.__Global.CloneArray(buffer, offset, size), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref extra, false);
                    SBUtils.__Global.SetLength(ref modulus, modulusSize);
                    SBUtils.__Global.SetLength(ref exponent, exponentSize);
                    if (!SBRSA.__Global.DecodePublicKey(SBBufferUtils.__Global.CloneArray(buffer, offset, size), ref modulus, ref modulusSize, ref exponent, ref exponentSize, ref extra, false))
                        throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                    SBUtils.__Global.SetLength(ref modulus, modulusSize);
                    SBUtils.__Global.SetLength(ref exponent, exponentSize);
                    int encodedSize = 0;
                    SBRSA.__Global.EncodePublicKey(modulus, exponent, SBUtils.__Global.EmptyArray(), ref encodedKey, ref encodedSize, true);
                    SBUtils.__Global.SetLength(ref encodedKey, encodedSize);
                    SBRSA.__Global.EncodePublicKey(modulus, exponent, SBUtils.__Global.EmptyArray(), ref encodedKey, ref encodedSize, true);
                    SBUtils.__Global.SetLength(ref encodedKey, encodedSize);
                }
                else
                    encodedKey = SBBufferUtils.__Global.CloneArrayPtr(buffer, offset, size);
                SBUtils.__Global.SetLength(ref modulus, modulusSize);
                SBUtils.__Global.SetLength(ref exponent, exponentSize);

                int keyBits = SBBufferUtils.__Global.BufferBitCount(modulus, 0, LengthOf(modulus));
                JTM providerInfo = FindProviderInfo(AlgorithmRSA);
                if (providerInfo == null)
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", AlgorithmRSA);
                providerInfo = SelectProviderInfo(providerInfo, keyBits);
                int blobSize = 0;
                SBUtils.__Global.SetLength(ref blob, 0);
                SBMSKeyBlob.__Global.WriteMSPublicKeyBlob(encodedKey, 0, LengthOf(encodedKey), ref blob, 0, ref blobSize, 1);
                SBUtils.__Global.SetLength(ref blob, blobSize);
                if (!SBMSKeyBlob.__Global.WriteMSPublicKeyBlob(encodedKey, 0, LengthOf(encodedKey), ref blob, 0, ref blobSize, 1))
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88085, "Invalid key format");
                SBUtils.__Global.SetLength(ref blob, blobSize);

                string providerName;
                if (!string.IsNullOrEmpty(userProviderName))
                    providerName = userProviderName;
                else
                    providerName = providerInfo.gsa;

                // In-memory containers come from FStorePublicKeysInMemoryContainers; such a
                // container has no name and is not deleted later.
                CreatePrivateKeyContainer(providerInfo.grz, providerName, userContainerName, (FCryptoProvider.Options as SBCryptoProvWin32.TElWin32CryptoProviderOptions).FStorePublicKeysInMemoryContainers);
                GCHandle handle = GCHandle.Alloc(blob, GCHandleType.Pinned);
                uint imported;
                try
                {
                    imported = SBWinCrypt.__Global.CryptImportKey(provHandle, Marshal.UnsafeAddrOfPinnedArrayElement(blob, 0), (uint)LengthOf(blob), IntPtr.Zero, 0u, ref importedKey);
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

                keyHandle = importedKey;
                ownsProvHandle = true;
                rsaModulus = SBBufferUtils.__Global.CloneArray(modulus);
                rsaPublicExponent = SBBufferUtils.__Global.CloneArray(exponent);
            }
            finally
            {
                SBUtils.__Global.ReleaseArrays(ref blob, ref modulus, ref exponent);
            }
        }

        /// <summary>
        /// Builds a new key of the same algorithm through the provider and copies the key arrays,
        /// so the clone shares no managed buffers. Native handles are either duplicated
        /// (certificate context, key, CNG keys) or shared with an extra reference (owned provider
        /// context, cached and auxiliary contexts), so each object releases its own share. A
        /// provider context that is not owned is shared without a reference, and the clone does not
        /// own it either.
        /// </summary>
        [SecuritySafeCritical]
        public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = null)
        {
            IntPtr duplicateKey = IntPtr.Zero;
            SBCryptoProv.TElCustomCryptoKey result = CryptoProvider.CreateKey(keyAlgorithm, 0, parameters);
            Win32CryptoKey clone = result as Win32CryptoKey;
            clone.privateKeyMaterial = SBBufferUtils.__Global.CloneArray(privateKeyMaterial);
            clone.publicKeyMaterial = SBBufferUtils.__Global.CloneArray(publicKeyMaterial);
            clone.rawRsaKey = rawRsaKey;
            clone.rsaModulus = SBBufferUtils.__Global.CloneArray(rsaModulus);
            clone.rsaPublicExponent = SBBufferUtils.__Global.CloneArray(rsaPublicExponent);
            clone.dsaP = SBBufferUtils.__Global.CloneArray(dsaP);
            clone.dsaQ = SBBufferUtils.__Global.CloneArray(dsaQ);
            clone.dsaG = SBBufferUtils.__Global.CloneArray(dsaG);
            clone.dsaY = SBBufferUtils.__Global.CloneArray(dsaY);
            clone.gostParamSet = SBBufferUtils.__Global.CloneArray(gostParamSet);
            clone.gostDigestParamSet = SBBufferUtils.__Global.CloneArray(gostDigestParamSet);
            clone.gostEncryptionParamSet = SBBufferUtils.__Global.CloneArray(gostEncryptionParamSet);
            // The curve OID is copied when present; explicit field and curve values only for a
            // custom curve without OID, with P for a prime field and M, K1, K2, K3 otherwise.
            if (SBCryptoProvWin32.__Global.a(keyAlgorithm))
            {
                if (LengthOf(domainParams.CurveOID) > 0)
                    clone.domainParams.CurveOID = SBBufferUtils.__Global.CloneArray(domainParams.CurveOID);
                if (domainParams.Curve == ECCurveCustom && LengthOf(domainParams.CurveOID) == 0)
                {
                    clone.domainParams.Field = domainParams.Field;
                    clone.domainParams.FieldType = domainParams.FieldType;
                    if (domainParams.FieldType == ECFieldPrime)
                        clone.domainParams.P = SBBufferUtils.__Global.CloneArray(domainParams.P);
                    else
                    {
                        clone.domainParams.M = domainParams.M;
                        clone.domainParams.K1 = domainParams.K1;
                        clone.domainParams.K2 = domainParams.K2;
                        clone.domainParams.K3 = domainParams.K3;
                    }

                    clone.domainParams.A = SBBufferUtils.__Global.CloneArray(domainParams.A);
                    clone.domainParams.B = SBBufferUtils.__Global.CloneArray(domainParams.B);
                    clone.domainParams.N = SBBufferUtils.__Global.CloneArray(domainParams.N);
                    clone.domainParams.X = SBBufferUtils.__Global.CloneArray(domainParams.X);
                    clone.domainParams.Y = SBBufferUtils.__Global.CloneArray(domainParams.Y);
                    clone.domainParams.H = domainParams.H;
                    clone.domainParams.Seed = SBBufferUtils.__Global.CloneArray(domainParams.Seed);
                }

                clone.ecPublicKeySet = ecPublicKeySet;
                clone.ecPrivateKeySet = ecPrivateKeySet;
                clone.ecQX = SBBufferUtils.__Global.CloneArray(ecQX);
                clone.ecQY = SBBufferUtils.__Global.CloneArray(ecQY);
                clone.ecQ = SBBufferUtils.__Global.CloneArray(ecQ);
                clone.ecD = SBBufferUtils.__Global.CloneArray(ecD);
                clone.ecCompressPoints = ecCompressPoints;
                clone.ecHybridPoints = ecHybridPoints;
                clone.ecOption = ecOption;
            }

            // The duplicate is passed through SetKeyProp, so the clone's Reset frees its own copy
            // and not the source's context.
            if (certContext != IntPtr.Zero)
            {
                IntPtr duplicateContext = SBWinCrypt.__Global.CertDuplicateCertificateContext(certContext);
                result.SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_WIN32_CERTCONTEXT, SBCryptoProvUtils.__Global.GetBufferFromPointer(duplicateContext));
            }

            // CryptDuplicateKey gives the clone its own key handle, so destroying one does not
            // destroy the other.
            if (keyHandle != IntPtr.Zero)
            {
                SBWinCrypt.__Global.CryptDuplicateKey(keyHandle, IntPtr.Zero, 0u, ref duplicateKey);
                clone.keyHandle = duplicateKey;
            }

            if (provHandle != IntPtr.Zero)
            {
                clone.provHandle = provHandle;
                // The clone gets the same ownership flag as the source, so it releases the shared
                // context only when the source also would.
                clone.ownsProvHandle = ownsProvHandle;
                clone.cngKeyHandle = cngKeyHandle;
                if (ownsProvHandle)
                {
                    if (IsCNGKeyContext())
                    {
                        SBCryptoProvWin32.__Global.L().CNGStorageProviderAddRef(provHandle);
                        // The CNG key is passed through q for the clone, and a zero result throws.
                        clone.cngKeyHandle = SBCryptoProvWin32.__Global.q(cngKeyHandle);
                        if (clone.cngKeyHandle == IntPtr.Zero)
                            throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88093, "Failed to clone CNG key handle");
                    }
                    else
                        SBWinCrypt.__Global.CryptContextAddRef(provHandle, IntPtr.Zero, 0u);
                }
            }

            // Cached and auxiliary contexts are shared with one more reference each, so either
            // object can release its share.
            if (cachedProvHandle != IntPtr.Zero)
            {
                if (IsCNGCachedContext())
                {
                    clone.cachedProvHandle = cachedProvHandle;
                    SBCryptoProvWin32.__Global.L().CNGStorageProviderAddRef(cachedProvHandle);
                }
                else
                {
                    clone.cachedProvHandle = cachedProvHandle;
                    SBWinCrypt.__Global.CryptContextAddRef(cachedProvHandle, IntPtr.Zero, 0u);
                }

                clone.cachedKeySpec = cachedKeySpec;
            }

            if (auxProvHandle != IntPtr.Zero)
            {
                clone.auxProvHandle = auxProvHandle;
                SBWinCrypt.__Global.CryptContextAddRef(auxProvHandle, IntPtr.Zero, 0u);
            }

            // The cached CNG key is passed through q as well, and a zero result throws.
            if (cachedCngKeyHandle != IntPtr.Zero)
            {
                clone.cachedCngKeyHandle = SBCryptoProvWin32.__Global.q(cachedCngKeyHandle);
                if (clone.cachedCngKeyHandle == IntPtr.Zero)
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88093, "Failed to clone CNG key handle");
            }

            clone.symmetricValue = SBBufferUtils.__Global.CloneArray(symmetricValue);
            clone.iv = SBBufferUtils.__Global.CloneArray(iv);
            clone.keyProviderType = keyProviderType;
            clone.keyProviderName = keyProviderName;
            clone.keyContainerName = keyContainerName;
            clone.userContainerName = userContainerName;
            clone.userProviderName = userProviderName;
            // The clone never deletes the container even though it shares its name; only the
            // object that created it does.
            clone.containerCreated = false;
            clone.secretImported = secretImported;
            clone.secretKeyPresent = secretKeyPresent;
            clone.persistent = persistent;
            clone.keyExchangePin = SBBufferUtils.__Global.CloneArray(keyExchangePin);
            clone.signaturePin = SBBufferUtils.__Global.CloneArray(signaturePin);
            clone.strLabel = SBBufferUtils.__Global.CloneArray(strLabel);
            clone.saltSize = saltSize;
            return result;
        }

        [SecuritySafeCritical]
        public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters = null)
        {
            // The public copy keeps no private part: ClearSecret drops its key handle and private
            // bytes, and the private scalar, secret flags and PINs go with them.
            Win32CryptoKey clone = (Win32CryptoKey)Clone(parameters);
            // ClearSecret destroys only the clone's duplicated key handle, so the source key keeps
            // working.
            clone.ClearSecret();
            SBUtils.__Global.SetLength(ref clone.ecD, 0);
            clone.ecPrivateKeySet = false;
            clone.secretImported = false;
            clone.secretKeyPresent = false;
            SBUtils.__Global.SetLength(ref clone.keyExchangePin, 0);
            SBUtils.__Global.SetLength(ref clone.signaturePin, 0);
            return clone;
        }

        /// <summary>
        /// Reset clears everything, including the private parts and all handles, not only the
        /// public ones.
        /// </summary>
        [SecuritySafeCritical]
        public override void ClearPublic() => Reset();

        /// <summary>
        /// Destroys the key handle and empties privateKeyMaterial; the contexts, certificate, EC
        /// scalar and secret flags stay, and a certificate-backed key can still be loaded again
        /// through LoadPrivateKey.
        /// </summary>
        [SecuritySafeCritical]
        public override void ClearSecret()
        {
            if (keyHandle != IntPtr.Zero)
            {
                SBWinCrypt.__Global.CryptDestroyKey(keyHandle);
                keyHandle = IntPtr.Zero;
            }

            SBUtils.__Global.SetLength(ref privateKeyMaterial, 0);
        }

        /// <summary>
        /// Stores a property by comparing the name with each known constant in turn; the first
        /// match wins and unknown names are ignored. PIN changes are pushed to live contexts, DSA
        /// parameters re-import the public key and EC point names decode and check points. The CNG
        /// handle names store pointers directly, the provider one read as a big-endian 64-bit value
        /// with ownsProvHandle left as it is, and the EC_CURVE OID array is stored as given, not
        /// copied.
        /// </summary>
        [SecuritySafeCritical]
        public override void SetKeyProp(byte[] name, byte[] value)
        {
            byte[] pointX = null;
            byte[] pointY = null;
            // The pointer is taken over, not duplicated: Reset later frees it with
            // CertFreeCertificateContext, which is why Clone passes a duplicate.
            if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CERTCONTEXT))
                certContext = SBCryptoProvUtils.__Global.GetPointerFromBuffer(value);
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY))
                rawRsaKey = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CONTAINERNAME))
                userContainerName = SBStrUtils.__Global.UTF8ToStr(value);
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_WIN32_PROVIDERNAME))
                userProviderName = SBStrUtils.__Global.UTF8ToStr(value);
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_WIN32_KEYEXCHANGEPIN))
            {
                // Only a changed PIN is stored and sent to each non-zero context, main, cached and
                // auxiliary.
                if (!SBBufferUtils.__Global.CompareContent(keyExchangePin, value))
                {
                    keyExchangePin = SBBufferUtils.__Global.CloneArray(value);
                    if (provHandle != IntPtr.Zero)
                        SetProviderPin(provHandle, PP_KEYEXCHANGE_PIN, value);
                    if (cachedProvHandle != IntPtr.Zero)
                        SetProviderPin(cachedProvHandle, PP_KEYEXCHANGE_PIN, value);
                    if (auxProvHandle != IntPtr.Zero)
                        SetProviderPin(auxProvHandle, PP_KEYEXCHANGE_PIN, value);
                }
            }
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_WIN32_SIGNATUREPIN))
            {
                // The signature PIN also goes to the CNG key of the main and cached contexts when
                // one is set.
                if (!SBBufferUtils.__Global.CompareContent(signaturePin, value))
                {
                    signaturePin = SBBufferUtils.__Global.CloneArray(value);
                    if (provHandle != IntPtr.Zero)
                    {
                        SetProviderPin(provHandle, PP_SIGNATURE_PIN, value);
                        if (cngKeyHandle != IntPtr.Zero)
                            SetCNGSmartCardPin(provHandle, cngKeyHandle, value);
                    }

                    if (cachedProvHandle != IntPtr.Zero)
                    {
                        SetProviderPin(cachedProvHandle, PP_SIGNATURE_PIN, value);
                        if (cachedCngKeyHandle != IntPtr.Zero)
                            SetCNGSmartCardPin(cachedProvHandle, cachedCngKeyHandle, value);
                    }

                    if (auxProvHandle != IntPtr.Zero)
                        SetProviderPin(auxProvHandle, PP_SIGNATURE_PIN, value);
                }
            }
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CNG_KEY_HANDLE))
                cngKeyHandle = SBCryptoProvUtils.__Global.GetPointerFromBuffer(value);
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CNG_PROV_HANDLE))
                provHandle = (IntPtr)SBBufferUtils.__Global.GetInt64FromByteArrayBE(value, 0);
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_DSA_P))
            {
                // Each DSA parameter passes through R before UpdateDSAPublicKey tries the import.
                dsaP = SBCryptoProvWin32.__Global.R(SBBufferUtils.__Global.CloneArray(value));
                UpdateDSAPublicKey();
            }
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_DSA_Q))
            {
                dsaQ = SBCryptoProvWin32.__Global.R(SBBufferUtils.__Global.CloneArray(value));
                UpdateDSAPublicKey();
            }
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_DSA_G))
            {
                dsaG = SBCryptoProvWin32.__Global.R(SBBufferUtils.__Global.CloneArray(value));
                UpdateDSAPublicKey();
            }
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_DSA_Y))
            {
                dsaY = SBCryptoProvWin32.__Global.R(SBBufferUtils.__Global.CloneArray(value));
                UpdateDSAPublicKey();
            }
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
                domainParams.CurveOID = value;
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
                domainParams.Curve = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
            {
                // The string form accepts only the custom field OID and throws on any other.
                if (SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_FLD_CUSTOM))
                    domainParams.Field = ECFieldCustom;
                else
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88069, "Unknown elliptic curve field");
            }
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
                domainParams.Field = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE))
            {
                // Only the prime and binary field-type OIDs are accepted; anything else throws.
                if (SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_FLD_TYPE_FP))
                    domainParams.FieldType = ECFieldPrime;
                else if (SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_FLD_TYPE_F2M))
                    domainParams.FieldType = ECFieldChar2;
                else
                    throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88069, "Unknown elliptic curve field");
            }
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT))
                domainParams.FieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_P))
                domainParams.P = SBBufferUtils.__Global.CloneArray(value);
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_M))
                domainParams.M = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_K1))
                domainParams.K1 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_K2))
                domainParams.K2 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_K3))
                domainParams.K3 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_A))
                domainParams.A = SBBufferUtils.__Global.CloneArray(value);
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_B))
                domainParams.B = SBBufferUtils.__Global.CloneArray(value);
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_N))
                domainParams.N = SBBufferUtils.__Global.CloneArray(value);
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_H))
                domainParams.H = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_X))
                domainParams.X = SBBufferUtils.__Global.CloneArray(value);
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
                domainParams.Y = SBBufferUtils.__Global.CloneArray(value);
            else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_SEED))
                domainParams.Seed = SBBufferUtils.__Global.CloneArray(value);
            else
            {
                int xSize, ySize;
                // The base point is decoded in two passes against the current domain parameters; a
                // zero size for either coordinate throws.
                if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_BP))
                {
                    xSize = 0;
                    ySize = 0;
                    SBECCommon.__Global.BufferToPoint(value, domainParams, ref pointX, ref xSize, ref pointY, ref ySize);
                    if (xSize == 0 || ySize == 0)
                        throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88069, "Unsupported property value ({0})", "EC point");
                    SBUtils.__Global.SetLength(ref pointX, xSize);
                    SBUtils.__Global.SetLength(ref pointY, ySize);
                    SBECCommon.__Global.BufferToPoint(value, domainParams, ref pointX, ref xSize, ref pointY, ref ySize);
                    SBUtils.__Global.SetLength(ref pointX, xSize);
                    SBUtils.__Global.SetLength(ref pointY, ySize);
                    domainParams.X = pointX;
                    domainParams.Y = pointY;
                }
                else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
                {
                    ecQX = SBBufferUtils.__Global.CloneArray(value);
                    // The public flag becomes true only once both coordinates are non-empty,
                    // whichever is set last.
                    ecPublicKeySet = LengthOf(ecQX) > 0 && LengthOf(ecQY) > 0;
                }
                else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
                {
                    ecQY = SBBufferUtils.__Global.CloneArray(value);
                    ecPublicKeySet = LengthOf(ecQX) > 0 && LengthOf(ecQY) > 0;
                }
                else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
                {
                    // A GOST point must be exactly 64 bytes: the first 32 bytes reversed become X,
                    // the last 32 reversed become Y, and the whole value is kept in ecQ.
                    if (keyAlgorithm == AlgorithmGOST2001)
                    {
                        if (LengthOf(value) != 64)
                            throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88077, "Invalid property value");
                        SBUtils.__Global.SetLength(ref ecQ, LengthOf(value));
                        SBUtils.__Global.SetLength(ref ecQX, LengthOf(value) >> 1);
                        SBUtils.__Global.SetLength(ref ecQY, LengthOf(value) >> 1);
                        SBBufferUtils.__Global.SBMove(value, 0, ecQ, 0, LengthOf(value));
                        SBBufferUtils.__Global.SBMove(value, 0, ecQX, 0, LengthOf(ecQX));
                        SBBufferUtils.__Global.SBMove(value, LengthOf(ecQX), ecQY, 0, LengthOf(ecQY));
                        ecQX = SBBufferUtils.__Global.GetReverseByteArray(ecQX);
                        ecQY = SBBufferUtils.__Global.GetReverseByteArray(ecQY);
                        ecPublicKeySet = true;
                    }
                    else
                    {
                        xSize = 0;
                        ySize = 0;
                        // An empty point is ignored without changing any field.
                        if (LengthOf(value) < 1)
                            return;
                        // The format byte is read before decoding because it sets the point flags
                        // below.
                        byte pointFormat = value[0];
                        SBECCommon.__Global.BufferToPoint(value, domainParams, ref ecQX, ref xSize, ref ecQY, ref ySize);
                        if (xSize == 0 || ySize == 0)
                            throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88069, "Unsupported property value ({0})", "EC point");
                        SBUtils.__Global.SetLength(ref ecQX, xSize);
                        SBUtils.__Global.SetLength(ref ecQY, ySize);
                        SBECCommon.__Global.BufferToPoint(value, domainParams, ref ecQX, ref xSize, ref ecQY, ref ySize);
                        SBUtils.__Global.SetLength(ref ecQX, xSize);
                        SBUtils.__Global.SetLength(ref ecQY, ySize);
                        ecPublicKeySet = LengthOf(ecQX) > 0 && LengthOf(ecQY) > 0;
                        SBUtils.__Global.SetLength(ref ecQ, LengthOf(value));
                        SBBufferUtils.__Global.SBMove(value, 0, ecQ, 0, LengthOf(value));
                        // Formats 2 and 3 set compression, 6 and 7 set compression and hybrid, and
                        // any other value, such as 4, clears both.
                        if (pointFormat == 2 || pointFormat == 3)
                            ecCompressPoints = true;
                        else if (pointFormat == 6 || pointFormat == 7)
                        {
                            ecCompressPoints = true;
                            ecHybridPoints = true;
                        }
                        else
                        {
                            ecCompressPoints = false;
                            ecHybridPoints = false;
                        }
                    }
                }
                else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
                {
                    // The private flag follows whether the scalar is non-empty.
                    ecD = SBBufferUtils.__Global.CloneArray(value);
                    ecPrivateKeySet = LengthOf(ecD) > 0;
                }
                else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS))
                    ecCompressPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
                else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS))
                    ecHybridPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
                else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
                    hashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
                else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
                {
                    gostParamSet = SBBufferUtils.__Global.CloneArray(value);
                    domainParams.CurveOID = value;
                }
                else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
                    gostDigestParamSet = SBBufferUtils.__Global.CloneArray(value);
                else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
                    gostEncryptionParamSet = SBBufferUtils.__Global.CloneArray(value);
                else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_STRLABEL))
                    strLabel = SBBufferUtils.__Global.CloneArray(value);
                else if (SBBufferUtils.__Global.CompareContent(name, SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE))
                    saltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            }
        }

        /// <summary>
        /// Attributes are not supported: the getter returns null without touching found, and the
        /// setter ignores its input.
        /// </summary>
        [SecuritySafeCritical]
        public override byte[] GetKeyAttribute(byte[] name, ref bool found, byte[] defaultValue = null)
        {
            return null;
        }

        [SecuritySafeCritical]
        public override void SetKeyAttribute(byte[] name, byte[] value, bool protectedValue)
        {
        }

        /// <summary>
        /// Preparation is unsupported, so both prepare calls throw and cancel has nothing to undo;
        /// no operation is ever reported as finished asynchronously.
        /// </summary>
        [SecuritySafeCritical]
        public override void PrepareForEncryption(bool multiUse = false) => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Unsupported feature");

        [SecuritySafeCritical]
        public override void PrepareForSigning(bool multiUse = false) => throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Unsupported feature");

        [SecuritySafeCritical]
        public override void CancelPreparation()
        {
        }

        [SecuritySafeCritical]
        public override bool AsyncOperationFinished() => false;

        /// <summary>
        /// Keys of different algorithms are unequal. For RSA, DSA and EC the own fields are
        /// compared with the other key's properties through SameBytes, private values only when
        /// publicOnly is false; any other algorithm is unequal. An RSA pair with the same modulus
        /// but different exponents gives false.
        /// </summary>
        [SecuritySafeCritical]
        public override bool Equals(SBCryptoProv.TElCustomCryptoKey key, bool publicOnly, SBCryptoProv.TElCPParameters parameters = null)
        {
            bool result = false;
            if (Algorithm != key.Algorithm)
                return result;
            result = true;
            // Comparing secret parts needs their bytes, so unless only public parts are compared,
            // a secret that cannot be exported makes the comparison throw instead of return false.
            if (!publicOnly && ((key.IsSecret && !key.IsExportable) || (IsSecret && !IsExportable)))
                throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88107, "Failed to export secret key");
            byte[] other, own;
            if (Algorithm == AlgorithmRSA)
            {
                // RSA also needs matching MGF-algorithm and key-format properties before the
                // modulus is compared.
                result = result && this.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, (byte[])null) == key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null) && this.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, (byte[])null) == key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null);
                other = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_M, null);
                result = result && SameBytes(rsaModulus, other);
                other = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_E, null);
                result = result && SameBytes(rsaPublicExponent, other);
                if (!publicOnly)
                {
                    other = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_D, null);
                    // The own private exponent is read through GetKeyProp because this class holds
                    // no RSA private-exponent field.
                    own = this.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_D, (byte[])null);
                    result = result && SameBytes(own, other);
                }
            }
            else if (Algorithm == AlgorithmDSA)
            {
                other = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null);
                result = result && SameBytes(dsaP, other);
                other = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null);
                result = result && SameBytes(dsaQ, other);
                other = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null);
                result = result && SameBytes(dsaG, other);
                if (!publicOnly)
                {
                    other = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_X, null);
                    own = this.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_X, (byte[])null);
                    result = result && SameBytes(own, other);
                }
                other = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, null);
                result = result && SameBytes(dsaY, other);
            }
            else if (SBCryptoProvWin32.__Global.a(keyAlgorithm))
            {
                // The EC branch starts from the curve comparison instead of and-ing it, which
                // gives the same result since result is true at this point.
                result = SBBufferUtils.__Global.CompareContent(this.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, (byte[])null), key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null));
                other = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
                result = result && SameBytes(domainParams.P, other);
                other = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
                result = result && SameBytes(domainParams.A, other);
                other = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
                result = result && SameBytes(domainParams.B, other);
                other = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
                result = result && SameBytes(domainParams.N, other);
                other = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
                result = result && SameBytes(domainParams.X, other);
                other = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
                result = result && SameBytes(domainParams.Y, other);
                if (!publicOnly)
                {
                    other = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
                    result = result && SameBytes(ecD, other);
                }
                other = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
                result = result && SameBytes(ecQX, other);
                other = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
                result = result && SameBytes(ecQY, other);
            }
            else
                result = false;
            return result;
        }

        /// <summary>
        /// Only the flag is set; DestroyPrivateKeyContainer then leaves the key set in place.
        /// </summary>
        [SecuritySafeCritical]
        public override void Persistentiate(SBCryptoProv.TElCPParameters parameters = null) => persistent = true;

        /// <summary>
        /// Nothing is written back: updates and commits are no-ops.
        /// </summary>
        [SecuritySafeCritical]
        public override void Update(SBCryptoProv.TElCPParameters parameters = null)
        {
        }

        [SecuritySafeCritical]
        public override void Commit(SBCryptoProv.TElCPParameters parameters = null)
        {
        }

        /// <summary>
        /// Dispatches to the ECC or RSA builder; other algorithms throw.
        /// </summary>
        public byte[] GetPublicKeyBlob()
        {
            if (SBCryptoProvWin32.__Global.a(keyAlgorithm))
                return GetECCPublicKeyBlob();
            else if (keyAlgorithm == AlgorithmRSA)
                return GetRSAPublicKeyBlob();
            else
                throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");
        }

        /// <summary>
        /// Needs both coordinates and throws otherwise; the CNG blob is built from the curve number
        /// and the coordinates, with false and an empty array for the remaining arguments.
        /// </summary>
        public byte[] GetECCPublicKeyBlob()
        {
            if (!SBCryptoProvWin32.__Global.a(keyAlgorithm))
                throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");
            if (LengthOf(ecQX) == 0 || LengthOf(ecQY) == 0)
                throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88070, "Invalid key material");
            return SBMSKeyBlob.__Global.WriteCNGECCKeyBlob(domainParams.Curve, false, ecQX, ecQY, SBUtils.__Global.EmptyArray());
        }

        /// <summary>
        /// Builds the blob from publicKeyMaterial with the size-then-fill pattern and returns an
        /// empty array, not an exception, when writing fails.
        /// </summary>
        public byte[] GetRSAPublicKeyBlob()
        {
            int blobSize = 0;
            byte[] blob = null;
            SBMSKeyBlob.__Global.WriteMSPublicKeyBlob(publicKeyMaterial, 0, LengthOf(publicKeyMaterial), ref blob, 0, ref blobSize, 1);
            SBUtils.__Global.SetLength(ref blob, blobSize);
            if (SBMSKeyBlob.__Global.WriteMSPublicKeyBlob(publicKeyMaterial, 0, LengthOf(publicKeyMaterial), ref blob, 0, ref blobSize, 1))
                SBUtils.__Global.SetLength(ref blob, blobSize);
            else
                SBUtils.__Global.SetLength(ref blob, 0);
            return blob;
        }

        /// <summary>
        /// Returns the single shared metaclass instance.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass() => KeyMetaClass.Instance;

        /// <summary>
        /// Maps framework mode numbers to CryptoAPI modes: 0 and 2 give CBC, 3 gives CFB, 5 gives
        /// ECB, and any other gives 0.
        /// </summary>
        private uint GetCryptMode(int mode)
        {
            switch (mode)
            {
                case 2:
                case 0:
                    return CRYPT_MODE_CBC;
                case 3:
                    return CRYPT_MODE_CFB;
                case 5:
                    return CRYPT_MODE_ECB;
            }

            return 0u;
        }

        public sealed class KeyMetaClass : SBCryptoProv.TElCustomCryptoKey.MetaClass
        {
            internal static readonly KeyMetaClass Instance;

            public KeyMetaClass()
            {
            }

            public override Type get_ActualType()
            {
                return typeof(Win32CryptoKey);
            }

            static KeyMetaClass()
            {
                Instance = new KeyMetaClass();
            }

            public override object @new(SBCryptoProv.TElCustomCryptoProvider provider) => new Win32CryptoKey(provider);
        }
    }
}
