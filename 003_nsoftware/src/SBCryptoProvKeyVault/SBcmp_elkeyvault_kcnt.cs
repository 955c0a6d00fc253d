/*
 * Implements a key container over the Key Vault crypto provider. Keys and certificates are
 * imported in two steps. AddKeyPair exports an RSA or EC private key and holds it in memory in
 * FTempKeys under a key ID. A later certificate AddObject with the same ID in its parameters loads
 * the certificate, attaches that pending key, packs both as PFX and passes the result to the
 * provider's InternalImport. Acquiring, listing and deleting keys and objects are delegated to the
 * provider's Internal* methods. Most other container operations either do nothing or throw an
 * unsupported-feature or unsupported-operation error.
 */
using System;
using SBCryptoProv;
using SBConstants;
using SBStrUtils;
using SBSharedResource;
using SBUtils;
using SBKeyVault;
using SBASN1Tree;
using SBAlgorithmIdentifier;
using SBSubjectPublicKeyInfo;
using SBPEM;
using SBX509;
using SBX509Extensions;
using System.IO;
using SBDN;
using SBASN1;
using SBDateTime;
using SBPublicKeyCrt;
using SBRSAUtils;
using SBX520Attributes;
using SBPKCS7Utils;
using SBRDN;
using SBCertificateCollection;
using SBCustomCertStorage;
using SBPrivateKeyInfo;
using SBDSAUtils;
using SBECDSAUtils;
using SBECDHEUtils;
using SBECNamedCurves;
using SBPGPABI;
using SBPGPUtils;
using SBConfUtils;
using SBTOTP;
using SBPGPKeys;
using SBPGPPackets;
using SBMessages;
using SBBufferUtils;
using SBCryptoProvUtils;
using SBSPKAC;
using SBCryptography;
using SBStringList;
using SBTPUtils;
using SBCryptoFormats;
using SBReqAttrs;
using SBPasswordedKey;
using SBThreading;

namespace SBCryptoProvKeyVault
{

internal class
  TElKeyVaultCryptoKeyContainer : TElCustomCryptoKeyContainer
{
    /// <summary>
    /// Error codes carried by every EElKeyVaultCryptoProviderError this container throws.
    /// </summary>
    private const int SB_ERROR_UNSUPPORTED_FEATURE = 88066;
    private const int SB_ERROR_UNSUPPORTED_OPERATION = 88067;
    private const int SB_ERROR_INVALID_KEY_PROP = 88069;
    private const int SB_ERROR_INVALID_KEY_MATERIAL = 88070;
    private const int SB_ERROR_UNSUPPORTED_CERT_ALGORITHM = 88081;
    private const int SB_ERROR_CANT_FIND_MATCHING_KEY = 88098;
    private const int SB_ERROR_CANT_FIND_KEY = 88103;
    private const int SB_ERROR_CANT_LOAD_CERTIFICATE = 88110;
    private const int SB_ERROR_CNT_NOT_FOUND = 88114;
    private const int SB_ERROR_UNSUPPORTED_CNT_ACCESS_MODE = 88115;
    private const int SB_ERROR_KEY_DOES_NOT_BELONG_TO_KEY_CONTAINER = 88118;
    private const int SB_ERROR_OBJECT_DOES_NOT_BELONG_TO_KEY_CONTAINER = 88121;
    private const int SB_ERROR_CANT_CLONE_KEY_CONTAINER = 88122;
    private const int SB_ERROR_UNSUPPORTED_OBJECT_TYPE = 88123;
    private const int SB_ERROR_CANT_IMPORT_CERTIFICATE = 88133;
    private const int SB_ERROR_INVALID_ARGUMENT = 88150;
    /// <summary>
    /// Status returned by SaveToBufferPFX when the buffer is too small; AddObject expects it from
    /// its first, sizing call.
    /// </summary>
    private const int SB_PFX_ERROR_BUFFER_TOO_SMALL = 7956;
    /// <summary>
    /// Algorithm and curve identifiers compared against key properties in AddKeyPair and
    /// GetEcCurveName.
    /// </summary>
    private const int SB_CERT_ALGORITHM_ID_RSA = 29697;
    private const int SB_CERT_ALGORITHM_ID_ECDSA = 29701;
    private const int SB_ECID_secp256k1 = 25100;
    private const int SB_ECID_secp256r1 = 25101;
    private const int SB_ECID_secp384r1 = 25102;
    private const int SB_ECID_secp521r1 = 25103;

    /// <summary>
    /// Set by Open and reset by Close; only kcamDefault or kcamInstant are ever stored here.
    /// </summary>
    protected internal TSBKeyContainerAccessMode FAccessMode;
    /// <summary>
    /// Critical section exposed through Lock and Unlock; none of the methods below acquire it
    /// themselves.
    /// </summary>
    protected internal TElCriticalSection FLock;
    protected internal bool FReadOnly;
    /// <summary>
    /// Pending private keys that have no certificate yet, keyed by the string form of the key ID;
    /// each object is a TElKeyVaultTempKey holding bits or curve plus the exported secret bytes.
    /// Null until the first AddTempKey, matched case-insensitively, and emptied and freed by
    /// ClearTempKeys.
    /// </summary>
    protected internal TElStringList FTempKeys;
    /// <summary>
    /// Stores an RSA secret under ID and returns its index in FTempKeys, creating the list on first
    /// use. No duplicate check happens here; AddKeyPair relies on CheckKeyID or a fresh GUID for
    /// uniqueness.
    /// </summary>
    protected internal int AddTempKey(int Bits, byte[] ID, byte[] Value)
    {
        int Result = SB_ERROR_INVALID_KEY_PROP;
        TElKeyVaultTempKey KeyObj;
        string s = null;

        if (FTempKeys == null)
        {
            FTempKeys = new TElStringList();
            // Case-insensitive, so IDs differing only in letter case count as the same pending key
            // in IndexOf lookups.
            FTempKeys.CaseSensitive = false;
        }
        s = SBUtils.__Global.StringOfBytes(ID);
        KeyObj = new TElKeyVaultTempKey(Bits, Value);
        Result = FTempKeys.AddObject(s, KeyObj);

        SBUtils.__Global.ReleaseString(ref s);
        return Result;
    } // AddTempKey

    /// <summary>
    /// EC counterpart of the overload above; Curve is a name produced by GetEcCurveName, such as
    /// "P-384".
    /// </summary>
    protected internal int AddTempKey(string Curve, byte[] ID, byte[] Value)
    {
        int Result = SB_ERROR_INVALID_KEY_PROP;
        TElKeyVaultTempKey KeyObj;
        string s = null;
        if (FTempKeys == null)
        {
            FTempKeys = new TElStringList();
            FTempKeys.CaseSensitive = false;
        } // if
        s = SBUtils.__Global.StringOfBytes(ID);
        KeyObj = new TElKeyVaultTempKey(Curve, Value);
        Result = FTempKeys.AddObject(s, KeyObj);
        SBUtils.__Global.ReleaseString(ref s);
        return Result;
    } // AddTempKey

    /// <summary>
    /// Validates a caller-supplied key ID before AddKeyPair stores a key under it. The ID is
    /// rejected if its string form fails IsNameValid, if a pending key already uses it, or if the
    /// provider already has an object of that name. All three cases raise the same
    /// invalid-key-property error.
    /// </summary>
    protected internal void CheckKeyID(byte[] ID)
    {
        string Name = null;
        Name = SBUtils.__Global.StringOfBytes(ID);
        if (!SBKeyVault.TElKeyVaultUtils.IsNameValid(Name))
        {
            throw new EElKeyVaultCryptoProviderError(SB_ERROR_INVALID_KEY_PROP, "Invalid key property");
        }  // if
        if ((FTempKeys != null) && (FTempKeys.IndexOf(Name) >= 0))
        {
            throw new EElKeyVaultCryptoProviderError(SB_ERROR_INVALID_KEY_PROP, "Invalid key property");
        }  // if
        if (((TElKeyVaultCryptoProvider)(FCryptoProvider)).InternalObjectExists(Name))
        {
            throw new EElKeyVaultCryptoProviderError(SB_ERROR_INVALID_KEY_PROP, "Invalid key property");
        }  // if
        SBUtils.__Global.ReleaseString(ref Name);
    } // CheckKeyID

    /// <summary>
    /// Frees every pending key and then the list itself, leaving FTempKeys null so the next
    /// AddTempKey builds a new list. Each slot is set to null before its object is freed, so the
    /// list never refers to a freed key.
    /// </summary>
    protected internal void ClearTempKeys()
    {
        int i = 0;
        TElKeyVaultTempKey KeyObj = default(TElKeyVaultTempKey);
        object TempObj = null;
        if (FTempKeys == null)
        {
            return;
        }  // if
        for (i = 0; i <= FTempKeys.Count - 1; i++)
        {
            KeyObj = FTempKeys.get_Objects(i) as TElKeyVaultTempKey;
            FTempKeys.set_Objects(i, null);
            TempObj = KeyObj;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            KeyObj = (TElKeyVaultTempKey)(TempObj);
        }  // for
        FTempKeys.Clear();
        TempObj = FTempKeys;
        SBUtils.__Global.FreeAndNil(ref TempObj);
        FTempKeys = (TElStringList)(TempObj);
    } // ClearTempKeys

    /// <summary>
    /// Only resets the mode and read-only flag; pending keys in FTempKeys survive Close and are
    /// freed in Destroy.
    /// </summary>
    protected internal override void Close(TElCPParameters Params = null)
    {
        FAccessMode = TSBKeyContainerAccessMode.kcamDefault;
        FReadOnly = false;
    } // Close

    protected internal override void CreateNew(bool Persistent, string ID, TSBKeyContainerAccessMode AccessMode, TElCPParameters Params = null)
    {
        throw new EElKeyVaultCryptoProviderError(SB_ERROR_UNSUPPORTED_FEATURE, "Feature not available");
    } // CreateNew

    protected internal override void Delete(TElCPParameters Params = null)
    {
        throw new EElKeyVaultCryptoProviderError(SB_ERROR_UNSUPPORTED_FEATURE, "Feature not available");
    } // Delete

    /// <summary>
    /// Builds a fresh key ID from a GUID string, keeping len-2 characters from index 1 onward, and
    /// returns the bytes of that text. AddKeyPair uses it when the parameters carry no ID.
    /// </summary>
    protected internal byte[] GenerateKeyID()
    {
        byte[] /* of Byte */ Result = null;
        string id = null;
        id = SBUtils.__Global.GenerateGUID();
        id = SBStrUtils.__Global.StringSubstring(id, 1, (id == null ? 0 : id.Length) - 2);
        Result = SBUtils.__Global.BytesOfString(id);
        return Result;
    } // GenerateKeyID

    protected internal override TSBKeyContainerAccessMode GetAccessMode()
    {
        TSBKeyContainerAccessMode Result = TSBKeyContainerAccessMode.kcamDefault;
        Result = FAccessMode;
        return Result;
    } // GetAccessMode

    /// <summary>
    /// The container is unnamed; Open accepts only an empty ID, which matches this.
    /// </summary>
    protected internal override string GetID()
    {
        string Result = null;
        Result = SBStrUtils.__Global.EmptyString; 
        return Result;
    } // GetID

    /// <summary>
    /// Reports persistent in every state, whether the container is open or not.
    /// </summary>
    protected internal override bool GetIsPersistent()
    {
        bool Result = false;
        Result = true;
        return Result;
    } // GetIsPersistent

    protected internal override bool GetIsReadOnly()
    {
        bool Result = false;
        Result = FReadOnly;
        return Result;
    } // GetIsReadOnly

    /// <summary>
    /// Reads the first SB_KEYPROP_ID value from Params. A null Params yields an empty array, which
    /// AddKeyPair treats as "generate an ID" and AddObject treats as "no matching key".
    /// </summary>
    protected internal byte[] GetKeyID(TElCPParameters Params)
    {
        byte[] /* of Byte */ Result = null;
        if (Params == null)
        {
            Result = SBUtils.__Global.EmptyArray();
        }
        else
        {
            Result = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_ID);
        }  // else
        return Result;
    } // GetKeyID

    /// <summary>
    /// Only the single unnamed container can be opened, so any non-empty ID fails with "not found"
    /// before the access mode is checked. On success the mode and read-only flag are stored for the
    /// getters.
    /// </summary>
    protected internal override void Open(string ID, TSBKeyContainerAccessMode AccessMode, bool ReadOnly, TElCPParameters Params = null)
    {
        if (!SBStrUtils.__Global.StringIsEmpty(ID))
        {
            throw new EElKeyVaultCryptoProviderError(SB_ERROR_CNT_NOT_FOUND, "Key container not found");
        }
        if (!SupportsAccessMode(AccessMode))
        {
            throw new EElKeyVaultCryptoProviderError(SB_ERROR_UNSUPPORTED_CNT_ACCESS_MODE, "Unsupported key container access mode");
        }  // if
        FAccessMode = AccessMode;
        FReadOnly = ReadOnly;
    } // Open

    /// <summary>
    /// FTempKeys stays null here and is created on demand by AddTempKey.
    /// </summary>
    public TElKeyVaultCryptoKeyContainer(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
    {
        FAccessMode = TSBKeyContainerAccessMode.kcamDefault;
        FLock = new TElCriticalSection();
        FReadOnly = false;
        FTempKeys = null;
    } // Create

    /// <summary>
    /// Pending keys, including their secret bytes, are released before the lock and before the base
    /// class is destroyed.
    /// </summary>
    public override void Destroy()
    {
        TElKeyVaultCryptoKeyContainer __self = this;
        __self.ClearTempKeys();
        object TempObj = FLock;
        SBUtils.__Global.FreeAndNil(ref TempObj);
        FLock = (TElCriticalSection)(TempObj);
        base.Destroy();
    } // Destroy

    /// <summary>
    /// Cloning is not offered; every call throws.
    /// </summary>
    public override TElCustomCryptoKeyContainer Clone(TElCPParameters Params = null)
    {
        throw new EElKeyVaultCryptoProviderError(SB_ERROR_CANT_CLONE_KEY_CONTAINER, "Cannot clone this container");
    } // Clone

    /// <summary>
    /// Nothing is buffered, so there is nothing to commit; imports and deletes go to the provider
    /// straight away.
    /// </summary>
    public override void Commit(TElCPParameters Params = null)
    { }

    /// <summary>
    /// No container attributes are stored: Default is returned as given and AProtected is left
    /// untouched.
    /// </summary>
    public override byte[] GetContainerAttribute(byte[] AttrID, ref bool AProtected, byte[] Default = null)
    {
        byte[] Result = null;
        Result = Default;
        return Result;
    } // GetContainerAttribute

    /// <summary>
    /// Container properties are likewise not stored; the caller's Default comes back unchanged.
    /// </summary>
    public override byte[] GetContainerProp(byte[] PropID, byte[] Default = null)
    {
        byte[] Result = null;
        Result = Default;
        return Result;
    } // GetContainerProp

    /// <summary>
    /// Must be paired with Unlock on the same FLock.
    /// </summary>
    public override void Lock()
    {
        FLock.Acquire();
    } // Lock

    public override void Persistentiate(TElCPParameters Params = null)
    { }

    public override void SetContainerAttribute(byte[] AttrID, byte[] AttrValue, bool AProtected)
    { }

    public override void SetContainerProp(byte[] PropID, byte[] Value)
    { }

    /// <summary>
    /// Accepts kcamDefault and kcamInstant only; Open rejects every other mode through this check.
    /// </summary>
    public override bool SupportsAccessMode(TSBKeyContainerAccessMode Mode)
    {
        bool Result = false;
        Result = ((Mode == TSBKeyContainerAccessMode.kcamDefault) || (Mode == TSBKeyContainerAccessMode.kcamInstant));
        return Result;
    } // SupportsAccessMode

    public override void Unlock()
    {
        FLock.Release();
    } // Unlock

    /// <summary>
    /// Asks the provider to reload its view of the vault, so later lookups and listings see changes
    /// made elsewhere.
    /// </summary>
    public override void Update(TElCPParameters Params = null)
    {
        ((TElKeyVaultCryptoProvider)(FCryptoProvider)).InternalRefresh();
    } // Update

    /// <summary>
    /// Pending keys are looked up first. A handle found in FTempKeys yields a lightweight key
    /// object that carries only the algorithm and name and is flagged FTempKey. Any other handle is
    /// resolved by the provider, and the returned key is bound to this container so ReleaseKey will
    /// accept it.
    /// </summary>
    public override TElCustomCryptoKey AcquireKey(string Handle, TElCPParameters Params = null)
    {
        TElCustomCryptoKey Result = null;
        int i = 0;
        TElKeyVaultTempKey KeyObj = default(TElKeyVaultTempKey);
        if (FTempKeys != null)
        {
            i = FTempKeys.IndexOf(Handle);
            if (i >= 0)
            {
                // The object at this index was stored by AddTempKey, so it is a
                // TElKeyVaultTempKey.
                KeyObj = FTempKeys.get_Objects(i) as TElKeyVaultTempKey;
                Result = new TElKeyVaultCryptoKey(FCryptoProvider);
                ((TElKeyVaultCryptoKey)(Result)).FAlgorithm = KeyObj.Algorithm;
                ((TElKeyVaultCryptoKey)(Result)).FName = Handle;
                ((TElKeyVaultCryptoKey)(Result)).FTempKey = true;
                return Result;
            }  // if
        }  // if
        // Handles unknown to the provider are handled by InternalAcquireKey; this method adds no
        // check of its own.
        Result = ((TElKeyVaultCryptoProvider)(FCryptoProvider)).InternalAcquireKey(Handle);
        ((TElKeyVaultCryptoKey)(Result)).SetKeyContainer(this);
        return Result;
    } // AcquireKey

    /// <summary>
    /// Single (symmetric) keys cannot be added; the call always fails with a key-not-found error.
    /// </summary>
    public override string AddKey(TElCustomCryptoKey Key, TElCPParameters Params = null)
    {
        throw new EElKeyVaultCryptoProviderError(SB_ERROR_CANT_FIND_KEY, "Secret key not found");
    } // AddKey

    /// <summary>
    /// Stages an imported private key until its certificate arrives; nothing reaches the vault
    /// here. Accepted keys are secret and exportable RSA keys of 2048, 3072 or 4096 bits, or EC
    /// keys on a curve GetEcCurveName recognises. The key is stored under the ID from Params, or
    /// under a generated one. PrivKeyHandle receives the ID string, which the caller must later
    /// pass as SB_KEYPROP_ID to AddObject.
    /// </summary>
    public override void AddKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey PrivKey, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params = null)
    {
        TElKeyVaultCryptoKeyContainer __self = this;
        int n = 0;
        string s = null;

        n = 0;
        s = SBStrUtils.__Global.EmptyString;
        // A null, public-only or non-exportable private key is rejected, because its secret bytes
        // are needed for the later PFX.
        if ((PrivKey == null) || !PrivKey.IsSecret || !PrivKey.IsExportable)
        {
            throw new EElKeyVaultCryptoProviderError(SB_ERROR_INVALID_KEY_MATERIAL, "Invalid key material");
        }  // if
        switch (PrivKey.Algorithm)
        {
            // For a 3072-bit RSA key, n becomes 3072 and s stays empty, so the bits overload of
            // AddTempKey is used below.
            case SB_CERT_ALGORITHM_ID_RSA :
                if ((PrivKey.Bits != 2048) && (PrivKey.Bits != 3072) && (PrivKey.Bits != 4096))
                {
                    throw new EElKeyVaultCryptoProviderError(SB_ERROR_UNSUPPORTED_FEATURE, "Key Vault supports RSA keys of 2048, 3072 and 4096 bits size");
                }  // if
                n = PrivKey.Bits;
                break;
            // For EC keys, s gets the curve name and n stays 0; an unrecognised curve gives an
            // empty name and is rejected.
            case SB_CERT_ALGORITHM_ID_ECDSA :
                s = GetEcCurveName(PrivKey);
                if (SBStrUtils.__Global.StringIsEmpty(s))
                {
                    throw new EElKeyVaultCryptoProviderError(SB_ERROR_UNSUPPORTED_FEATURE, "Key Vault supports EC keys with P-256, P-256K, P-384 and P-521 curves");
                }  // if
                break;
            default :
                throw new EElKeyVaultCryptoProviderError(SB_ERROR_UNSUPPORTED_CERT_ALGORITHM, "Unsupported algorithm ({0})", PrivKey.Algorithm);
        }  // switch

        // A supplied ID is checked for validity and uniqueness; a generated GUID-based ID is used
        // as is.
        byte[] /* of Byte */ ID = __self.GetKeyID(Params);
        if ((ID == null ? 0 : ID.Length) == 0)
        {
            ID = __self.GenerateKeyID();
        }
        else
        {
            __self.CheckKeyID(ID);
        }  // else

        // Exports the raw private key; an empty export means the key gave up no material and is
        // rejected.
        byte[] /* of Byte */ PrivBuff = GetSecretData(PrivKey);
        if ((PrivBuff == null ? 0 : PrivBuff.Length) == 0)
        {
            throw new EElKeyVaultCryptoProviderError(SB_ERROR_INVALID_KEY_MATERIAL, "Invalid key material");
        }  // if
        // Chooses the AddTempKey overload from the algorithm already validated by the switch
        // above.
        if (PrivKey.Algorithm == SB_CERT_ALGORITHM_ID_RSA)
        {
            AddTempKey(n, ID, PrivBuff);
        }
        else
        {
            AddTempKey(s, ID, PrivBuff);
        }  // else

        // The handle is the same ID string used as the FTempKeys key, so AcquireKey and AddObject
        // can find the pending entry by it.
        PrivKeyHandle = SBUtils.__Global.StringOfBytes(ID);
        SBUtils.__Global.ReleaseArray(ref ID);
        SBUtils.__Global.ReleaseArray(ref PrivBuff);
    } // AddKeyPair

    public override void ClearKeys()
    {
        throw new EElKeyVaultCryptoProviderError(SB_ERROR_UNSUPPORTED_OPERATION, "Unsupported operation");
    } // ClearKeys

    public override string GenerateKey(int Algorithm, int Bits, TElCPParameters Params = null)
    {
        throw new EElKeyVaultCryptoProviderError(SB_ERROR_UNSUPPORTED_OPERATION, "Unsupported operation");
    } // GenerateKey

    public override void GenerateKeyPair(int Algorithm, int Bits, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params = null)
    {
        throw new EElKeyVaultCryptoProviderError(SB_ERROR_UNSUPPORTED_OPERATION, "Unsupported operation");
    } // GenerateKeyPair

    /// <summary>
    /// Unpaged listing: forwards StartIndex 0 and MaxCount -1 to the paged overload.
    /// </summary>
    public override int ListKeys(TElStringList HandleList, string AssociatedWithHandle, TElCPParameters Params = null)
    {
        int Result = 0;
        Result = ListKeys(HandleList, AssociatedWithHandle, 0, -1, Params);
        return Result;
    } // ListKeys

    /// <summary>
    /// A negative StartIndex or a MaxCount below -1 is rejected. A MaxCount of 0 returns 0 without
    /// calling the provider. Otherwise the provider fills HandleList and returns the count.
    /// </summary>
    public override int ListKeys(TElStringList HandleList, string AssociatedWithHandle, int StartIndex, int MaxCount, TElCPParameters Params = null)
    {
        int Result = 0;
        if ((StartIndex < 0) || (MaxCount < -1))
        {
            throw new EElKeyVaultCryptoProviderError(SB_ERROR_INVALID_ARGUMENT, "Bad parameter");
        }
        if (MaxCount == 0)
        {
            return Result;
        }
        Result = ((TElKeyVaultCryptoProvider)(FCryptoProvider)).InternalListKeys(AssociatedWithHandle, HandleList, StartIndex, MaxCount);
        return Result;
    } // ListKeys

    /// <summary>
    /// Only keys of this provider's type that are bound to this very container may be released
    /// here; all others raise an error instead of reaching the provider.
    /// </summary>
    public override void ReleaseKey(ref TElCustomCryptoKey Key)
    {
        if (!(Key is TElKeyVaultCryptoKey) || (((TElKeyVaultCryptoKey)(Key)).KeyContainer != this))
        {
            throw new EElKeyVaultCryptoProviderError(SB_ERROR_KEY_DOES_NOT_BELONG_TO_KEY_CONTAINER, "Key does not originate from this key container object");
        }  // if
        FCryptoProvider.ReleaseKey(ref Key);
    } // ReleaseKey

    /// <summary>
    /// Keys cannot be removed through the container; both overloads always throw.
    /// </summary>
    public override void RemoveKey(string Handle, TElCPParameters Params = null)
    {
        throw new EElKeyVaultCryptoProviderError(SB_ERROR_UNSUPPORTED_OPERATION, "Unsupported operation");
    } // RemoveKey

    public override void RemoveKey(TElCustomCryptoKey Key, TElCPParameters Params = null)
    {
        throw new EElKeyVaultCryptoProviderError(SB_ERROR_UNSUPPORTED_OPERATION, "Unsupported operation");
    } // RemoveKey

    /// <summary>
    /// Fetches the object from the provider and binds it to this container, which ReleaseObject
    /// later checks.
    /// </summary>
    public override TElCustomCryptoObject AcquireObject(string Handle, TElCPParameters Params = null)
    {
        TElCustomCryptoObject Result = null;
        Result = ((TElKeyVaultCryptoProvider)(FCryptoProvider)).InternalAcquireObject(Handle);
        ((TElKeyVaultCryptoObject)(Result)).SetKeyContainer(this);
        return Result;
    } // AcquireObject

    /// <summary>
    /// Objects can be added only as certificate bytes, through the buffer and stream overloads
    /// below; these two overloads always throw.
    /// </summary>
    public override string AddObject(TElCustomCryptoObject Obj, TElCPParameters Params = null)
    {
        throw new EElKeyVaultCryptoProviderError(SB_ERROR_UNSUPPORTED_OPERATION, "Unsupported operation");
    } // AddObject

    public override string AddObject(byte[] ObjectType, TElCPParameters Params = null)
    {
        throw new EElKeyVaultCryptoProviderError(SB_ERROR_UNSUPPORTED_OPERATION, "Unsupported operation");
    } // AddObject

    /// <summary>
    /// Completes an import started by AddKeyPair. Params must carry the ID of a pending key, and
    /// Data must hold a certificate for that key. The certificate and the pending secret are loaded
    /// together, saved as a PFX with an empty password, and passed to InternalImport along with the
    /// key's algorithm, bits and curve. The handle returned by the provider is returned.
    /// </summary>
    public override string AddObject(byte[] ObjectType, byte[] Data, int StartIndex, int Size, TElCPParameters Params = null)
    {
        TElKeyVaultCryptoKeyContainer __self = this;
        string Result = null;
        TElX509Certificate Cert = null;
        byte[] /* of Byte */ TargetBuff = null;
        byte[] /* of Byte */ ID = null;
        int Err = 0;
        int n = 0;
        int n1 = 0;
        TElKeyVaultTempKey KeyObj = default(TElKeyVaultTempKey);
        string s = null;
        s = SBStrUtils.__Global.EmptyString;
        // Only X.509 certificates are accepted; any other object type throws before the key
        // lookup.
        if (!SBBufferUtils.__Global.CompareContent(ObjectType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
        {
            throw new EElKeyVaultCryptoProviderError(SB_ERROR_UNSUPPORTED_OBJECT_TYPE, "Unsupported object type");
        }  // if
        ID = __self.GetKeyID(Params);
        // Without an ID, or with no pending keys at all, there is nothing to pair the certificate
        // with.
        if ((ID == null ? 0 : ID.Length) == 0 || FTempKeys == null)
        {
            throw new EElKeyVaultCryptoProviderError(SB_ERROR_CANT_FIND_MATCHING_KEY, "No key with the provided handle found");
        }
        string key = SBUtils.__Global.StringOfBytes(ID);
        // Err is reused here first as the index of the pending key and later as a status code.
        Err = FTempKeys.IndexOf(key);
        if (Err < 0)
        {
            throw new EElKeyVaultCryptoProviderError(SB_ERROR_CANT_FIND_MATCHING_KEY, "No key with the provided handle found");
        }
        KeyObj = FTempKeys.get_Objects(Err) as TElKeyVaultTempKey;
        // n, n1 and s are copied before KeyObj is freed; for an EC key n1 is the stored bits value
        // and s the curve name, for RSA s is the stored curve value.
        n = KeyObj.Algorithm;
        n1 = KeyObj.Bits;
        s = KeyObj.Curve;
        Cert = new TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
        try
        {
            // Loads the certificate first and then attaches the pending private key to it; if
            // either load throws, the certificate is freed and a load error is raised.
            Cert.LoadFromBuffer(Data, StartIndex, Size);
            Cert.LoadKeyFromBuffer(KeyObj.Data/* of Byte */, 0, (KeyObj.Data == null ? 0 : KeyObj.Data.Length));
        }
        catch (Exception)
        {
            object TempObj = Cert;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            Cert = (TElX509Certificate)(TempObj);
            throw new EElKeyVaultCryptoProviderError(SB_ERROR_CANT_LOAD_CERTIFICATE, "Cannot load a certificate");
        }
        // The pending entry is removed only after both loads succeed, so a rejected certificate
        // leaves the key staged for another attempt.
        FTempKeys.RemoveAt(Err);
        object TempObj2 = KeyObj;
        SBUtils.__Global.FreeAndNil(ref TempObj2);
        KeyObj = (TElKeyVaultTempKey)(TempObj2);
        // Two-pass PFX export: a call with an empty buffer and Size 0 must report "buffer too
        // small" and set Size to the length needed. Any other status, including success, is
        // treated as an import failure.
        TargetBuff = SBUtils.__Global.EmptyArray();
        Size = 0;
        Err = Cert.SaveToBufferPFX(ref TargetBuff, 0, ref Size, SBStrUtils.__Global.EmptyString);
        if (Err != SB_PFX_ERROR_BUFFER_TOO_SMALL)
        {
            TempObj2 = Cert;
            SBUtils.__Global.FreeAndNil(ref TempObj2);
            Cert = (TElX509Certificate)(TempObj2);
            throw new EElKeyVaultCryptoProviderError(SB_ERROR_CANT_IMPORT_CERTIFICATE, "Cannot import a certificate");
        }
        // Second pass into a buffer of the reported size; only status 0 counts as success.
        SBUtils.__Global.SetLength(ref TargetBuff, Size);
        Err = Cert.SaveToBufferPFX(ref TargetBuff, 0, ref Size, SBStrUtils.__Global.EmptyString);
        if (Err != 0)
        {
            TempObj2 = Cert;
            SBUtils.__Global.FreeAndNil(ref TempObj2);
            Cert = (TElX509Certificate)(TempObj2);
            throw new EElKeyVaultCryptoProviderError(SB_ERROR_CANT_IMPORT_CERTIFICATE, "Cannot import a certificate");
        }
        Result = ((TElKeyVaultCryptoProvider)(FCryptoProvider)).InternalImport(key, n, n1, s, TargetBuff);
        SBUtils.__Global.ReleaseArray(ref TargetBuff);
        SBUtils.__Global.ReleaseString(ref s);
        return Result;
    } // AddObject

    /// <summary>
    /// Reads up to Count bytes from the stream and forwards them to the buffer overload. The loop
    /// repeats because Read may return fewer bytes than requested. It stops early at end of stream,
    /// so a short stream passes only Done bytes. Count is narrowed to int.
    /// </summary>
    public override string AddObject(byte[] ObjectType, System.IO.Stream Stream, long Count, TElCPParameters Params = null)
    {
        string Result = null;
        byte[] /* of Byte */ B = null;
        B = null;
        SBUtils.__Global.SetLength(ref B, (int)Count);
        int Done = 0;
        int Got = 0;
        while ((Done < (int)Count) && ((Got = Stream.Read(B, Done, (int)Count - Done)) > 0))
        {
            Done += Got;
        }
        Result = AddObject(ObjectType,B, 0, Done, Params);
        SBUtils.__Global.ReleaseArray(ref B);
        return Result;
    } // AddObject

    /// <summary>
    /// Objects cannot be cleared in bulk; the call always throws.
    /// </summary>
    public override void ClearObjects()
    {
        throw new EElKeyVaultCryptoProviderError(SB_ERROR_UNSUPPORTED_OPERATION, "Unsupported operation");
    } // ClearObjects

    /// <summary>
    /// Unpaged listing: forwards StartIndex 0 and MaxCount -1 to the paged overload.
    /// </summary>
    public override int ListObjects(TElStringList HandleList, byte[] /* of Byte */ ObjectType, string AssociatedWithHandle, TElCPParameters Params = null)
    {
        int Result = 0;
        Result = ListObjects(HandleList, ObjectType, AssociatedWithHandle, 0, -1, Params);
        return Result;
    } // ListObjects

    /// <summary>
    /// A type other than X.509 certificate yields 0 handles rather than an error. StartIndex and
    /// MaxCount go to the provider unvalidated, unlike ListKeys.
    /// </summary>
    public override int ListObjects(TElStringList HandleList, byte[] /* of Byte */ ObjectType, string AssociatedWithHandle, int StartIndex, int MaxCount, TElCPParameters Params = null)
    {
        int Result = 0;
        if (!SBBufferUtils.__Global.CompareContent(ObjectType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
        {
            return Result;
        }
        Result = ((TElKeyVaultCryptoProvider)(FCryptoProvider)).InternalListObjects(AssociatedWithHandle, HandleList, StartIndex, MaxCount);
        return Result;
    } // ListObjects

    /// <summary>
    /// Same ownership rule as ReleaseKey: the object must be of this provider's type and bound to
    /// this container.
    /// </summary>
    public override void ReleaseObject(ref TElCustomCryptoObject Obj)
    {
        if (!(Obj is TElKeyVaultCryptoObject) || (((TElKeyVaultCryptoObject)(Obj)).KeyContainer != this))
        {
            throw new EElKeyVaultCryptoProviderError(SB_ERROR_OBJECT_DOES_NOT_BELONG_TO_KEY_CONTAINER, "Object was not acquired from this container");
        }  // if
        FCryptoProvider.ReleaseObject(ref Obj);
    } // ReleaseObject

    /// <summary>
    /// Deletes by handle through the provider, without first acquiring the object.
    /// </summary>
    public override void RemoveObject(string Handle, TElCPParameters Params = null)
    {
        ((TElKeyVaultCryptoProvider)(FCryptoProvider)).InternalDeleteObject(Handle);
    } // RemoveObject

    /// <summary>
    /// Hands the object to the provider's DeleteObject; unlike ReleaseObject, no container
    /// ownership check is made here.
    /// </summary>
    public override void RemoveObject(TElCustomCryptoObject Obj, TElCPParameters Params = null)
    {
        FCryptoProvider.DeleteObject(ref Obj);
    } // RemoveObject

    public class MetaClass : TElCustomCryptoKeyContainer.MetaClass
    {
        public static readonly TElKeyVaultCryptoKeyContainer.MetaClass Instance = new TElKeyVaultCryptoKeyContainer.MetaClass();

        protected internal MetaClass() { }
        public override Type ActualType() { return typeof(TElKeyVaultCryptoKeyContainer); }
        public override System.Object @new(TElCustomCryptoProvider CryptoProvider) { return new TElKeyVaultCryptoKeyContainer(CryptoProvider); }
    }

    public override TElCustomCryptoKeyContainer.MetaClass GetMetaClass() { return MetaClass.Instance; }

    /// <summary>
    /// Maps an EC key's curve to the name that AddKeyPair stores with the pending key, returning an
    /// empty string for any other curve. The integer curve property is tried first, then the curve
    /// OID property. A GetKeyProp exception counts as a missing property, and an unmatched value
    /// falls through to the next source.
    /// </summary>
    internal static string GetEcCurveName(TElCustomCryptoKey Key)
    {
        byte[] /* of Byte */ Buf = null;
        string Result = SBStrUtils.__Global.EmptyString;
        try
        {
            Buf = Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, SBUtils.__Global.EmptyArray());
        }
        catch (Exception)
        {
            Buf = SBUtils.__Global.EmptyArray();
        }  // except
        if ((Buf == null ? 0 : Buf.Length) != 0)
        {
            // For example, an integer property equal to SB_ECID_secp384r1 returns "P-384" at once,
            // and the OID property is never read.
            switch (SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Buf, 0))
            {
                case SB_ECID_secp256r1 :
                    Result = "P-256";
                    break;
                case SB_ECID_secp256k1 :
                    Result = "P-256K";
                    break;
                case SB_ECID_secp384r1 :
                    Result = "P-384";
                    break;
                case SB_ECID_secp521r1 :
                    Result = "P-521";
                    break;
            }  // switch
            if (!SBStrUtils.__Global.StringIsEmpty(Result))
            {
                return Result;
            }  // if
        }  // if
        try
        {
            // Reached when the integer property is absent or names an unlisted curve; compares the
            // OID bytes exactly.
            Buf = Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, SBUtils.__Global.EmptyArray());
        }
        catch (Exception)
        {
            Buf = SBUtils.__Global.EmptyArray();
        }  // except
        if ((Buf == null ? 0 : Buf.Length) != 0)
        {
            if (SBBufferUtils.__Global.CompareContent(Buf, SBConstants.__Global.SB_OID_EC_SECP256R1))
            {
                Result = "P-256";
            }
            else
            {
                if (SBBufferUtils.__Global.CompareContent(Buf, SBConstants.__Global.SB_OID_EC_SECP256K1))
                {
                    Result = "P-256K";
                }
                else
                {
                    if (SBBufferUtils.__Global.CompareContent(Buf, SBConstants.__Global.SB_OID_EC_SECP384R1))
                    {
                        Result = "P-384";
                    }
                    else
                    {
                        if (SBBufferUtils.__Global.CompareContent(Buf, SBConstants.__Global.SB_OID_EC_SECP521R1))
                        {
                            Result = "P-521";
                        }
                    }  // else
                }  // else
            }  // else
            if (!SBStrUtils.__Global.StringIsEmpty(Result))
            {
                return Result;
            }  // if
        }  // if
        return Result;
    } // GetEcCurveName
    /// <summary>
    /// Exports a key's secret bytes in two calls. The first call passes an empty buffer with l = 0
    /// to learn the length. The second exports into a buffer of that size, and the buffer is then
    /// trimmed to the length actually written. A null key yields an empty array, which AddKeyPair
    /// rejects as invalid material.
    /// </summary>
    internal static byte[] /* of Byte */ GetSecretData(TElCustomCryptoKey Key)
    {
        byte[] /* of Byte */ Result = null;
        int l = 0;
        Result = SBUtils.__Global.EmptyArray();
        if (Key == null)
        {
            return Result;
        }  // if
        l = 0;
        Key.ExportSecret(ref Result, 0, ref l, null);
        SBUtils.__Global.SetLength(ref Result, l);
        Key.ExportSecret(ref Result, 0, ref l, null);
        SBUtils.__Global.SetLength(ref Result, l);
        return Result;
    } // GetSecretData

} // TElKeyVaultCryptoKeyContainer

} // namespace SBCryptoProvKeyVault
