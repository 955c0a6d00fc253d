/*
 * Wraps Apple Security framework certificates and keys for a generic crypto provider.
 * TElAppleCryptoObject holds a retained certificate reference and fetches its encoded bytes lazily
 * on first use. TElAppleCryptoContext gathers input through AppendData, then Encrypt, Decrypt or
 * Sign look the key up by handle through the provider's FindKey, hand the bytes to the OS as
 * CFData and keep the output in FResult. Verify checks FData against a signature that StoreResult
 * must first place in FResult. Every CF reference made here is released with FreeAndNilCF once it
 * is no longer needed. TElAppleTempKey only bundles an algorithm, a bit count and a byte buffer.
 */
using System;

using SBSimpleSets;
using SBDumper;
using SBMath;

using SBUtils;
using SBBufferUtils;
using SBCryptoProv;
using SBCryptoProvBuffer;
using SBAppleCommon;

using SBCryptoProvGOST;
using SBCryptoProvDSA;
using SBStreams;
namespace SBCryptoProvApple
{
using static SBUtils.__Global;

/// <summary>
/// A read-only certificate object: it reports itself as persistent, rejects writes, Commit and
/// Update, and exposes the certificate bytes only after RequestData has filled the cache.
/// </summary>
internal class TElAppleCryptoObject : TElCustomCryptoObject
{
    /// <summary>
    /// This object holds one CF retain on this reference, taken in SetCertificateRef and dropped in
    /// Reset.
    /// </summary>
    protected internal IntPtr FCertificateRef;
    protected internal byte[] FData;
    /// <summary>
    /// Set once a copy was attempted on a non-null certificate, even if that copy failed, so the
    /// getters below do not ask the OS again. It is cleared by Reset and at the start of each
    /// RequestData.
    /// </summary>
    protected internal Boolean FDataRequested;
    protected internal String FHandle;
    /// <summary>
    /// The certificate counts as exportable only if the lazy fetch produced at least one byte; a
    /// null or empty cache gives false.
    /// </summary>
    protected internal override bool GetIsExportable()
    {
        
        if (!(FDataRequested))
        {
            RequestData();
        }

        return !((FData?.Length ?? 0) == 0);
    }

    protected internal override bool GetIsPersistent()
    {
        
        return true;
    }

    protected internal override String GetObjectHandle()
    {
        
        return FHandle;
    }

    /// <summary>
    /// Returns 0 when there is no certificate reference or when the OS copy returned null.
    /// </summary>
    protected internal override long GetSize()
    {
        
        if (!(FDataRequested))
        {
            RequestData();
        }

        return FData?.Length ?? 0;
    }

    /// <summary>
    /// Throws away any earlier cache before fetching again. With no certificate reference it
    /// returns while the flag is still false, so each later getter calls this method again.
    /// </summary>
    protected internal void RequestData()
    {
        IntPtr dataRef = __Global.SB_NULL;

        if (FDataRequested)
        {
            SBUtils.__Global.ReleaseArray(ref FData);
            FDataRequested = false;
        }

        if (FCertificateRef == __Global.SB_NULL)
        {
            return;
        }

        dataRef = SBAppleCommon.__Global.SB_SecCertificateCopyData(FCertificateRef);
        // The flag is set before the null check, so a failed copy is remembered and not retried.
        FDataRequested = true;

        if (dataRef == __Global.SB_NULL)
        {
            return;
        }

        FData = __Global.CFDataToByteArray(dataRef);

        // Only the converted byte array stays cached; the CF data object from the copy call is
        // released here.
        SBAppleCommon.__Global.FreeAndNilCF(ref dataRef);
    }

    /// <summary>
    /// The old reference is released before the new one is retained, so the object never holds two
    /// retains at once. The caller keeps its own retain on Value.
    /// </summary>
    protected internal void SetCertificateRef(IntPtr Value)
    {
        SBAppleCommon.__Global.FreeAndNilCF(ref FCertificateRef);
        FCertificateRef = Value;
        if (FCertificateRef != __Global.SB_NULL)
        {
            SBAppleCommon.__Global.SB_CFRetain(FCertificateRef);
        }
    }

    public IntPtr CertificateRef
    {
        get { return FCertificateRef; }
        set { SetCertificateRef(value); }
    }

    public String Handle
    {
        get { return FHandle; }
    }

    public TElAppleCryptoObject(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
    {
        FData = SBUtils.__Global.EmptyArray();
        Reset();
    }

    public
    override    void Destroy()
    {
        Reset();
        base.Destroy();
    }

    public
    override    void Clear()
    {
        Reset();
    }

    public
    override    TElCustomCryptoObject Clone(TElCPParameters Params = null)
    {

        // The clone is given the certificate through the property setter, so it takes its own
        // retain. The cached bytes are not passed on, so the clone fetches them lazily on its own.
        TElCustomCryptoObject got = (TElCustomCryptoObject)new TElAppleCryptoObject(FCryptoProvider)                                                             ;
        ((TElAppleCryptoObject)got).CertificateRef = FCertificateRef;
        ((TElAppleCryptoObject)got).FHandle = FHandle;

        return got;
    }

    public
    override    void Commit(TElCPParameters Params = null)
    {

        throw new EElAppleCryptoProviderError(88066, "Feature not available");
    }

    public
    override    byte[] GetData()
    {

        if (!(FDataRequested))
        {
            RequestData();
        }

        return FData;
    }

    public
    override    void GetData(System.IO.Stream Stream)
    {

        if (!(FDataRequested))
        {
            RequestData();
        }

        if ((FData?.Length ?? 0) != 0)
        {
            SBStreams.__Global.StreamWrite(Stream, FData);
        }
    }

    /// <summary>
    /// Attributes are not stored for this object type, so the caller's Default is always returned.
    /// The Protected flag is left unchanged.
    /// </summary>
    public
    override    byte[] GetObjectAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null)
    {
        
        return Default;
    }

    /// <summary>
    /// Object type is always reported as an X.509 certificate. The ID property is the handle string
    /// turned into bytes, and any other property gives Default.
    /// </summary>
    public
    override    byte[] GetObjectProp(byte[] PropID, byte[] Default = null)
    {

        byte[] got;

        if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_OBJECT_TYPE))
        {
            got = SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE;
        }
        else
        if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_ID))
        {
            got = BytesOfString(FHandle);
        }
        else
        {
            got = Default;
        }

        return got;
    }

    public
    override    void Persistentiate(TElCPParameters Params = null)
    {

    }

    public
    override    void PutData(byte[] Data, int StartIndex, int Count)
    {

        throw new EElAppleCryptoProviderError(88067, "Unsupported operation");
    }

    /// <summary>
    /// Reads the whole stream before the array overload throws; the finally block still releases
    /// the buffer that was read.
    /// </summary>
    public
    override    void PutData(System.IO.Stream Stream)
    {
        byte[] data = SBStreams.__Global.StreamReadAll(Stream);
        try {
        PutData(data, 0, data?.Length ?? 0);
        } finally { SBUtils.__Global.ReleaseArray(ref data); }
    }

    /// <summary>
    /// Shared by the constructor, Destroy and Clear. It drops the CF retain, the cached bytes, the
    /// fetch flag and the handle, and leaves the object empty.
    /// </summary>
    public
    override    void Reset()
    {
        SBAppleCommon.__Global.FreeAndNilCF(ref FCertificateRef);

        SBUtils.__Global.ReleaseArray(ref FData);
        FDataRequested = false;

        SBUtils.__Global.ReleaseString(ref FHandle);
    }

    public
    override    void SetObjectAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
    {

    }

    /// <summary>
    /// Only the ID property is kept, as the handle string. Any other property is ignored without an
    /// error.
    /// </summary>
    public
    override    void SetObjectProp(byte[] PropID, byte[] Value)
    {

        if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_ID))
        {
            FHandle = StringOfBytes(Value);
        }
    }

    public
    override    void Update(TElCPParameters Params = null)
    {

        throw new EElAppleCryptoProviderError(88066, "Feature not available");
    }


    public override TElCustomCryptoObject.MetaClass GetMetaClass() {
        return MetaClass.Instance;
    }


    /// <summary>
    /// Lets provider code create and identify this object type through a shared singleton, without
    /// calling the constructor directly.
    /// </summary>
    public new class MetaClass : TElCustomCryptoObject.MetaClass {
        public readonly static MetaClass Instance = new MetaClass();

        protected internal MetaClass() {
        }


        public override Type ActualType() {
            return typeof(TElAppleCryptoObject);
        }


        public override object @new(TElCustomCryptoProvider CryptoProvider) {
            return new TElAppleCryptoObject(CryptoProvider);
        }


    }

}

/// <summary>
/// A single-use context tied to one key by its handle. It buffers all input in memory and runs the
/// whole operation in one OS call, so block size, mode, padding and digest size are not supported.
/// </summary>
internal class TElAppleCryptoContext : TElCustomCryptoContext
{
    protected internal byte[] FData;
    protected internal int FKeyAlgorithm;
    protected internal int FKeyBits;
    protected internal String FKeyHandle;
    /// <summary>
    /// Operation codes 4 and 6 select a signature algorithm at construction; every other code
    /// selects an encryption algorithm.
    /// </summary>
    protected internal Int32 FOperation;
    /// <summary>
    /// The OS algorithm identifier is decided once in the constructor and passed to every later
    /// SecKey call.
    /// </summary>
    protected internal IntPtr FOsAlgorithm;
    protected internal byte[] FResult;
    protected internal override int GetAlgorithm()
    {
        
        return FKeyAlgorithm;
    }

    protected internal override int GetAlgorithmClass()
    {
        
        return FProvider.GetAlgorithmClass(FKeyAlgorithm);
    }

    protected internal override int GetBlockSize()
    {
        
        throw new EElAppleCryptoProviderError(88066, "Unsupported feature");
    }

    protected internal override int GetDigestSize()
    {
        
        throw new EElAppleCryptoProviderError(88066, "Unsupported feature");
    }

    protected internal override int GetKeySize()
    {
        
        return FKeyBits;
    }

    protected internal override int GetMode()
    {
        
        throw new EElAppleCryptoProviderError(88066, "Unsupported feature");
    }

    protected internal override int GetPadding()
    {
        
        throw new EElAppleCryptoProviderError(88066, "Unsupported feature");
    }

    protected internal override void SetBlockSize(int Value)
    {
        
        throw new EElAppleCryptoProviderError(88066, "Unsupported feature");
    }

    protected internal override void SetDigestSize(int Value)
    {
        
        throw new EElAppleCryptoProviderError(88066, "Unsupported feature");
    }

    protected internal override void SetKeySize(int Value)
    {
        
        throw new EElAppleCryptoProviderError(88091, "Cannot modify read-only property");
    }

    protected internal override void SetMode(int Value)
    {
        
        throw new EElAppleCryptoProviderError(88066, "Unsupported feature");
    }

    protected internal override void SetPadding(int Value)
    {
        
        throw new EElAppleCryptoProviderError(88066, "Unsupported feature");
    }

    /// <summary>
    /// Keeps the key's algorithm, size and handle but not the key object. Each operation looks the
    /// key up again by handle, so the key must still be registered with the provider when the
    /// operation runs.
    /// </summary>
    public TElAppleCryptoContext(Int32 Operation, TElAppleCryptoKey Key, TElCPParameters Params)
    {
        FProvider = Key.CryptoProvider;

        FOperation = Operation;
        FKeyAlgorithm = Key.Algorithm;
        FKeyBits = Key.Bits;
        FKeyHandle = Key.KeyHandle;

        FData = SBUtils.__Global.EmptyArray();
        FResult = SBUtils.__Global.EmptyArray();

        switch (Operation)
        {
            case 4:
            case 6:
                {
                
                    FOsAlgorithm = (FProvider as TElAppleCryptoProvider).DetermineSignatureAlgorithm(Key, Params);
                    break;
                }

            default:
                {
                
                    FOsAlgorithm = (FProvider as TElAppleCryptoProvider).DetermineEncryptionAlgorithm(Key, Params);
                    break;
                }

        }
    }

    public
    override    void Destroy()
    {

        SBUtils.__Global.ReleaseArray(ref FData);
        SBUtils.__Global.ReleaseArray(ref FResult);
        SBUtils.__Global.ReleaseString(ref FKeyHandle);

        FProvider = null;

        base.Destroy();
    }

    /// <summary>
    /// Calls add up: each one appends to the earlier data, and nothing is processed until Encrypt,
    /// Decrypt, Sign or Verify runs.
    /// </summary>
    public void AppendData(byte[] Data)
    {
        
        FData = SBBufferUtils.__Global.SBConcatArrays(FData, Data);
    }

    public
    override    TElCustomCryptoContext Clone(TElCPParameters Params = null)
    {

        throw new EElAppleCryptoProviderError(88093, "Cannot clone a context");
    }

    public void Decrypt()
    {
        IntPtr cfData = __Global.SB_NULL;
        IntPtr outData = __Global.SB_NULL;
        IntPtr err = __Global.SB_NULL;

        if ((SBDumper.__Global.Dumper() != null) && (!(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone)))
        {
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "PKI", "SBCryptoProvApple", "TElAppleCryptoContext", "Decrypt", "Decrypting the data");
        }

        // A handle that no longer resolves to a key makes this method throw, whereas Verify
        // returns code 2 in the same case.
        TElAppleCryptoKey ki = (FProvider as TElAppleCryptoProvider).FindKey(FKeyHandle) as TElAppleCryptoKey;
        if (ki == null)
        {
            throw new EElAppleCryptoProviderError(88117, "No key with the provided handle found");
        }

        cfData = __Global.ByteArrayToCFData(FData);

        // Decryption uses the private key reference. The input CFData is released right after the
        // call, whether or not the call succeeded.
        outData = SBAppleCommon.__Global.SB_SecKeyCreateDecryptedData(ki.PrivateKeyRef, FOsAlgorithm, cfData, ref err);
        SBAppleCommon.__Global.FreeAndNilCF(ref cfData);

        // A null output means the OS call failed, and err holds the error object that is passed to
        // ReportOSError.
        if (outData == __Global.SB_NULL)
        {
            __Global.ReportOSError(err);
        }

        FResult = __Global.CFDataToByteArray(outData);
        SBAppleCommon.__Global.FreeAndNilCF(ref outData);
    }

    public void Encrypt()
    {
        IntPtr cfData = __Global.SB_NULL;
        IntPtr outData = __Global.SB_NULL;
        IntPtr err = __Global.SB_NULL;

        if ((SBDumper.__Global.Dumper() != null) && (!(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone)))
        {
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "PKI", "SBCryptoProvApple", "TElAppleCryptoContext", "Encrypt", "Encrypting the data");
        }

        TElAppleCryptoKey ki = (FProvider as TElAppleCryptoProvider).FindKey(FKeyHandle) as TElAppleCryptoKey;
        if (ki == null)
        {
            throw new EElAppleCryptoProviderError(88117, "No key with the provided handle found");
        }

        cfData = __Global.ByteArrayToCFData(FData);

        // Encryption uses the public key reference, while Decrypt and Sign use the private one.
        outData = SBAppleCommon.__Global.SB_SecKeyCreateEncryptedData(ki.PublicKeyRef, FOsAlgorithm, cfData, ref err);
        SBAppleCommon.__Global.FreeAndNilCF(ref cfData);

        if (outData == __Global.SB_NULL)
        {
            __Global.ReportOSError(err);
        }

        FResult = __Global.CFDataToByteArray(outData);
        SBAppleCommon.__Global.FreeAndNilCF(ref outData);
    }

    public
    override    long EstimateOutputSize(long InSize)
    {

        // InSize is ignored, and the estimate is the key size in bytes plus one. For example, a
        // 2048-bit key gives 2048 >> 3 = 256, plus 1, which is 257.
        long got = (GetKeySize() >> 3) + 1;

        return got;
    }

    public
    override    byte[] GetContextProp(byte[] PropID, byte[] Default = null)
    {
        
        throw new EElAppleCryptoProviderError(88067, "Unsupported operation");
    }

    public byte[] GetResult()
    {
        
        return FResult;
    }

    /// <summary>
    /// Any non-empty result counts as finished, so ResetResult is needed to make the context look
    /// unfinished again.
    /// </summary>
    public Boolean IsFinished()
    {
        
        return !((FResult?.Length ?? 0) == 0);
    }

    public void ResetResult()
    {
        SBUtils.__Global.ReleaseArray(ref FResult);
        FResult = SBUtils.__Global.EmptyArray();
    }

    public
    override    void SetContextProp(byte[] PropID, byte[] Value)
    {
        
        throw new EElAppleCryptoProviderError(88067, "Unsupported operation");
    }

    public void Sign()
    {
        IntPtr cfData = __Global.SB_NULL;
        IntPtr outData = __Global.SB_NULL;
        IntPtr err = __Global.SB_NULL;

        if ((SBDumper.__Global.Dumper() != null) && (!(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone)))
        {
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "PKI", "SBCryptoProvApple", "TElAppleCryptoContext", "Sign", "Signing the data");
        }

        TElAppleCryptoKey ki = (FProvider as TElAppleCryptoProvider).FindKey(FKeyHandle) as TElAppleCryptoKey;
        if (ki == null)
        {
            throw new EElAppleCryptoProviderError(88117, "No key with the provided handle found");
        }

        if ((SBDumper.__Global.Dumper() != null) && (!(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone)))
        {
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "PKI", "SBCryptoProvApple", "TElAppleCryptoContext", "Sign", "Key object found, proceeding to signing");
        }

        cfData = __Global.ByteArrayToCFData(FData);

        // The whole accumulated buffer is signed in one call with the private key and the
        // algorithm chosen at construction.
        outData = SBAppleCommon.__Global.SB_SecKeyCreateSignature(ki.PrivateKeyRef, FOsAlgorithm, cfData, ref err);
        SBAppleCommon.__Global.FreeAndNilCF(ref cfData);

        if (outData == __Global.SB_NULL)
        {
            __Global.ReportOSError(err);
        }

        if ((SBDumper.__Global.Dumper() != null) && (!(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone)))
        {
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "PKI", "SBCryptoProvApple", "TElAppleCryptoContext", "Sign", "Signing completed");
        }

        FResult = __Global.CFDataToByteArray(outData);
        SBAppleCommon.__Global.FreeAndNilCF(ref outData);
    }

    /// <summary>
    /// This is how a signature is supplied before Verify, which reads FResult as the signature to
    /// check. Any earlier result is released first.
    /// </summary>
    public void StoreResult(byte[] Data)
    {
        SBUtils.__Global.ReleaseArray(ref FResult);
        FResult = SBBufferUtils.__Global.CloneArray(Data);
    }

    /// <summary>
    /// Returns 0 if the signature is valid, 1 if it is not, 2 if no key has the stored handle, and
    /// 3 if the verify call threw. It never throws for these cases.
    /// </summary>
    public Int32 Verify()
    {
        int result = 0;

        if ((SBDumper.__Global.Dumper() != null) && (!(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone)))
        {
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "PKI", "SBCryptoProvApple", "TElAppleCryptoContext", "Verify", "Verifying the signature");
        }

        TElAppleCryptoKey ki = (FProvider as TElAppleCryptoProvider).FindKey(FKeyHandle) as TElAppleCryptoKey;
        if (ki == null)
        {
            result = 2;
            
            return result;

        }

        IntPtr cfData = __Global.ByteArrayToCFData(FData);
        IntPtr cfResult = __Global.ByteArrayToCFData(FResult);
        try
        {

            IntPtr err = __Global.SB_NULL;

            // The error object is not examined, so any false result from the OS maps to 1,
            // whatever the reason.
            if (SBAppleCommon.__Global.SB_SecKeyVerifySignature(ki.PublicKeyRef, FOsAlgorithm, cfData, cfResult, ref err))
            {
                result = 0;
            }
            else
            {
                result = 1;
            }
        }
        catch (Exception)
        {
            result = 3;
        }

        // Both CF buffers are released after the try block, on the success path and the exception
        // path alike.
        SBAppleCommon.__Global.FreeAndNilCF(ref cfData);
        SBAppleCommon.__Global.FreeAndNilCF(ref cfResult);

        return result;
    }

}

/// <summary>
/// A small holder pairing an algorithm and bit count with a byte buffer. Data returns the stored
/// array itself, and Destroy releases it.
/// </summary>
internal class TElAppleTempKey
{
    protected internal int FAlgorithm;
    protected internal int FBits;
    protected internal byte[] FData;
    public TElAppleTempKey(int Algorithm, int Bits, byte[] Data)
    {
        
        FAlgorithm = Algorithm;
        FBits = Bits;

        // The stored buffer comes from CloneArray on the caller's Data, not from Data itself.
        FData = SBBufferUtils.__Global.CloneArray(Data);
    }

    public void Destroy()
    {
        SBUtils.__Global.ReleaseArray(ref FData);
    }

    public int Algorithm
    {
        get { return FAlgorithm; }
    }

    public int Bits
    {
        get { return FBits; }
    }

    public byte[] Data
    {
        get { return FData; }
    }
}

}
