/*
 * Implements an elliptic-curve key for a built-in crypto provider. It holds the curve domain
 * parameters, the public point as separate X and Y coordinates with a cached encoded copy, and the
 * secret scalar. Import and export parse or build ASN.1 structures, either wrapped in an algorithm
 * identifier when the standard-format parameter is set or as bare point bytes and
 * ECPrivateKey-style sequences. They pass the decoded fields through SetKeyProp and GetKeyProp, so
 * those two methods are where encodings become stored state and back. The validity verdict is
 * cached in validityChecked/validityResult, and the methods that change key state reset that
 * cache. Buffers whose size depends on content are filled in two passes: one call learns the size,
 * the buffer is resized, and a second call fills it.
 */
using System;
using SBAlgorithmIdentifier;
using SBASN1Tree;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBECCommon;
using SBTypes;
namespace SecureBlackbox.ECKeys
{
/// <summary>
/// The key state lives in plain fields shared by all members. hasPublic and hasSecret record which
/// halves are loaded, and the IsPublic and IsSecret overrides also require the domain to pass its
/// check.
/// </summary>
internal sealed class BuiltInECCryptoKey:TElBuiltInCryptoKey
{
    /// <summary>
    /// Integer codes compared against domain.FieldType, domain.Field and domain.Curve, plus the
    /// value reported by GetAlgorithm. Changing one breaks every comparison that uses it.
    /// </summary>
    private const int AlgorithmEC=29701;
    private const int FieldTypePrime=24577;
    private const int FieldTypeBinary=24578;
    private const int FieldCustom=24832;
    private const int CurveExplicit=25088;
    /// <summary>
    /// Standard DER identifier octets. SEQUENCE and the context-specific [0] and [1] values carry
    /// the constructed bit, which is why CheckType is called with true for them.
    /// </summary>
    private const int TagInteger=2;
    private const int TagBitString=3;
    private const int TagOctetString=4;
    private const int TagObjectId=6;
    private const int TagSequence=48;
    private const int TagContext0=160;
    private const int TagContext1=161;
    /// <summary>
    /// Leading byte of an encoded point as read by SetKeyProp for EC_Q. 2 or 3 marks a compressed
    /// point and 6 or 7 a hybrid one. Any other leading byte turns both compression flags off.
    /// </summary>
    private const int PointCompressedEven=2;
    private const int PointCompressedOdd=3;
    private const int PointHybridEven=6;
    private const int PointHybridOdd=7;
    /// <summary>
    /// Slack added to the size estimate in SaveStandardFormat to cover the headers of the outer
    /// SEQUENCE and the OCTET STRING, which the estimate does not count.
    /// </summary>
    private const int SizeReserve=32;
    /// <summary>
    /// Error codes passed to the exceptions thrown below. The message text varies, but callers can
    /// tell failures apart by these codes.
    /// </summary>
    private const int ErrUnsupportedPropertyValue=88069;
    private const int ErrInvalidKeyMaterial=88070;
    private const int ErrInvalidDomainParameters=88077;
    private const int ErrBufferTooSmall=88080;
    private const int ErrKeyGenerationFailed=88095;
    /// <summary>
    /// True once the corresponding half is loaded. They are set by Generate, by SetKeyProp for the
    /// Q/QX/QY/D properties and by ImportSecret, and are cleared by Reset and
    /// ClearPublic/ClearSecret.
    /// </summary>
    internal bool hasPublic;
    internal bool hasSecret;
    /// <summary>
    /// Public point coordinates as decoded by BufferToPoint. Both stay empty in raw point format.
    /// </summary>
    internal byte[] publicX;
    internal byte[] publicY;
    /// <summary>
    /// Encoded public point. Normally it is a cache filled by GetKeyProp(EC_Q) or SetKeyProp(EC_Q)
    /// and emptied whenever the coordinates change. In raw point format it is the only copy of the
    /// public key.
    /// </summary>
    internal byte[] publicPoint;
    internal byte[] secretValue;
    /// <summary>
    /// Curve domain parameters. The object is created in the constructor, reset by Reset and freed
    /// in Destroy. Most key operations require domain.Check() to pass.
    /// </summary>
    internal TElECDomainParameters domain;
    /// <summary>
    /// Point encoding choice used by EncodePoint and written into the algorithm identifier.
    /// SetKeyProp(EC_Q) overwrites these flags from the leading byte of the imported point.
    /// </summary>
    internal bool compressPoints;
    internal bool hybridPoints;
    /// <summary>
    /// How the curve is described when an algorithm identifier is written. Implicit takes
    /// precedence over specified, and with neither set only the named curve OID is used.
    /// </summary>
    internal bool implicitCurve;
    internal bool specifiedCurve;
    /// <summary>
    /// When set, EC_Q bytes are stored as given, without decoding into X and Y. Validity checks and
    /// the Equals comparison then work on publicPoint instead of the coordinates.
    /// </summary>
    internal bool rawPointFormat;
    /// <summary>
    /// Enables the full ValidateKey check in GetIsValid. It is copied by Clone and survives Reset.
    /// </summary>
    internal bool strictValidation;
    /// <summary>
    /// Hash algorithm code carried through the algorithm identifier. It is exposed as an OID
    /// through the HASH_ALGORITHM property.
    /// </summary>
    internal int hashAlgorithm;
    /// <summary>
    /// Memoized result of GetIsValid. validityResult is meaningful only while validityChecked is
    /// true, and any SetKeyProp call clears both.
    /// </summary>
    internal bool validityChecked;
    internal bool validityResult;
    /// <summary>
    /// Treats null as an empty buffer, so callers can compare lengths without null checks.
    /// </summary>
    private static int Len(byte[] buffer) {
        return buffer!=null?buffer.Length:0;
    }
    /// <summary>
    /// Compares the lengths first, so CompareMem is reached only with two buffers of equal length.
    /// </summary>
    private static bool SameBuffer(byte[] own, byte[] other) {
        return Len(own)==Len(other)&&SBBufferUtils.__Global.CompareMem(own, 0, other, 0, Len(own));
    }
    /// <summary>
    /// These use the 'as' operator, so they return null rather than throwing when the tag is of the
    /// other kind. Callers check the type with CheckType first.
    /// </summary>
    private static TElASN1ConstrainedTag AsConstrained(TElASN1CustomTag tag) {
        return tag as TElASN1ConstrainedTag;
    }
    private static TElASN1SimpleTag AsSimple(TElASN1CustomTag tag) {
        return tag as TElASN1SimpleTag;
    }
    /// <summary>
    /// FreeAndNil takes a ref object, so the reference goes through an untyped local and whatever
    /// the call leaves there is cast back into the caller's variable.
    /// </summary>
    private static void FreeObject<T>(ref T obj) where T:class {
        object holder=obj;
        SBUtils.__Global.FreeAndNil(ref holder);
        obj=(T)holder;
    }
    /// <summary>
    /// Feeds each OID/value pair to SetKeyProp in list order, so a later duplicate id overwrites an
    /// earlier one. A null list does nothing, and each pair also clears the validity cache.
    /// </summary>
    private void ApplyParameters(TElCPParameters parameters) {
        if(parameters==null) {
            return;
        }
        int count=parameters.Count;
        for(int index=0; index<count; index++) {
            SetKeyProp(parameters.get_OIDs(index), parameters[index]);
        }
    }
    /// <summary>
    /// Uses two passes. The first call with size 0 reports the needed length, and the buffer is
    /// then resized and filled. If the first pass reports 0, it returns 0 and leaves buffer as it
    /// was, so GetKeyProp keeps its default result.
    /// </summary>
    private int EncodePoint(byte[] x, byte[] y, ref byte[] buffer) {
        int size=0;
        SBECCommon.__Global.PointToBuffer(x, y, domain, ref buffer, ref size, compressPoints, hybridPoints);
        if(size==0) {
            return 0;
        }
        SBUtils.__Global.SetLength(ref buffer, size);
        SBECCommon.__Global.PointToBuffer(x, y, domain, ref buffer, ref size, compressPoints, hybridPoints);
        SBUtils.__Global.SetLength(ref buffer, size);
        return size;
    }
    /// <summary>
    /// Every IsPublic, IsSecret and IsValid answer, and Generate, depend on this check. A key with
    /// loaded material but an incomplete domain reports as neither public nor secret.
    /// </summary>
    internal bool CheckDomainParameters() {
        return domain.Check();
    }
    protected internal override bool GetIsPublic() {
        return hasPublic&&CheckDomainParameters();
    }
    protected internal override bool GetIsSecret() {
        return hasSecret&&CheckDomainParameters();
    }
    protected internal override bool GetIsExportable() {
        return true;
    }
    protected internal override bool GetIsPersistent() {
        return false;
    }
    /// <summary>
    /// Returns the cached verdict when present. Otherwise it requires a valid domain, non-empty
    /// coordinates when public (outside raw mode) and a non-empty secret when secret, and runs
    /// ValidateKey only under strict validation. Example: a raw-format public-only key on a valid
    /// domain skips both coordinate checks and reports true.
    /// </summary>
    protected internal override bool GetIsValid() {
        if(validityChecked) {
            return validityResult;
        }
        bool result=CheckDomainParameters();
        if(result) {
            // In raw point format X and Y are never filled, so checking them would reject every
            // raw key.
            if(hasPublic&&!rawPointFormat) {
                result=Len(publicX)>0&&Len(publicY)>0;
            }
            if(hasSecret) {
                result=result&&Len(secretValue)>0;
            }
            // secretValue is passed even for a public-only key, where it is empty. Raw-format keys
            // skip this step because there are no coordinates to validate.
            if(result&&strictValidation&&!rawPointFormat) {
                result=SBECCommon.__Global.ValidateKey(domain, secretValue, publicX, publicY);
            }
        }
        validityResult=result;
        validityChecked=true;
        return result;
    }
    protected internal override int GetAlgorithm() {
        return AlgorithmEC;
    }
    protected internal override TElCustomCryptoKeyContainer GetKeyContainer() {
        return null;
    }
    /// <summary>
    /// Reports the bit size of the subgroup order, not the field size.
    /// </summary>
    protected internal override int GetBits() {
        return domain.SubgroupBits;
    }
    /// <summary>
    /// Builds a new identifier from the domain. The field names map across unevenly: a_ carries the
    /// binary-field degree M, b_ carries A and c_ carries Y, and LoadAlgorithmIdentifier must
    /// mirror this mapping. A field type other than prime or binary throws, so a domain without a
    /// field type cannot be saved.
    /// </summary>
    protected internal TElECAlgorithmIdentifier CreateAlgorithmIdentifier() {
        TElECAlgorithmIdentifier algId=new TElECAlgorithmIdentifier();
        algId.CompressPoints=compressPoints;
        algId.HybridPoints=hybridPoints;
        algId.FieldType=domain.FieldType;
        if(algId.FieldType==FieldTypePrime) {
            algId.P=domain.P;
        }
        else if(algId.FieldType==FieldTypeBinary) {
            algId.a_=domain.M;
            algId.K1=domain.K1;
            algId.K2=domain.K2;
            algId.K3=domain.K3;
            algId.K4=domain.K4;
        }
        else {
            throw new EElBuiltInCryptoProviderError(ErrInvalidKeyMaterial, "Invalid key material");
        }
        algId.Curve=domain.CurveOID;
        // The base point comes from GetKeyProp(EC_BP), which encodes domain.X/Y with the current
        // compression flags. It is empty when either coordinate is missing.
        byte[] basePoint=GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_BP, SBUtils.__Global.EmptyArray());
        algId.Base=basePoint;
        algId.X=domain.X;
        algId.c_=domain.Y;
        algId.b_=domain.A;
        algId.B=domain.B;
        algId.N=domain.N;
        algId.H=domain.H;
        algId.Seed=domain.Seed;
        // Makes the two flags mutually exclusive in the output, with implicit taking precedence
        // when both are set.
        if(implicitCurve) {
            algId.ImplicitCurve=true;
            algId.SpecifiedCurve=false;
        }
        else if(specifiedCurve) {
            algId.SpecifiedCurve=true;
            algId.ImplicitCurve=false;
        }
        else {
            algId.ImplicitCurve=false;
            algId.SpecifiedCurve=false;
        }
        algId.HashAlgorithm=hashAlgorithm;
        return algId;
    }
    /// <summary>
    /// Resets both curve flags, the hash and the validity cache before reading. An implicit curve
    /// returns at once and leaves the domain untouched. A specified curve copies the explicit
    /// parameters and compression flags, and otherwise only the curve OID is taken.
    /// </summary>
    protected internal void LoadAlgorithmIdentifier(TElECAlgorithmIdentifier algId) {
        implicitCurve=false;
        specifiedCurve=false;
        hashAlgorithm=algId.HashAlgorithm;
        validityChecked=false;
        validityResult=false;
        if(algId.ImplicitCurve) {
            implicitCurve=true;
            return;
        }
        if(algId.SpecifiedCurve) {
            specifiedCurve=true;
            compressPoints=algId.CompressPoints;
            hybridPoints=algId.HybridPoints;
            domain.FieldType=algId.FieldType;
            if(algId.FieldType==FieldTypePrime) {
                domain.P=algId.P;
            }
            else if(algId.FieldType==FieldTypeBinary) {
                domain.M=algId.a_;
                domain.K1=algId.K1;
                domain.K2=algId.K2;
                domain.K3=algId.K3;
                domain.K4=algId.K4;
            }
            else {
                // An unknown field type throws after FieldType has already been written, so the
                // domain is left partly updated.
                throw new EElBuiltInCryptoProviderError(ErrInvalidKeyMaterial, "Invalid key material");
            }
            domain.N=algId.N;
            domain.H=algId.H;
            domain.A=algId.b_;
            domain.B=algId.B;
            // The base point goes through SetKeyProp, which decodes it with BufferToPoint against
            // the domain. That is why the field type, P or M/K values, A and B are assigned before
            // this line.
            SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_BP, algId.Base);
            domain.Seed=algId.Seed;
        }
        else {
            domain.CurveOID=algId.Curve;
        }
    }
    /// <summary>
    /// The identifier is only built to measure its encoded size. It is freed even if estimation
    /// throws.
    /// </summary>
    protected internal int EstimateAlgorithmIdentifierSize() {
        TElECAlgorithmIdentifier algId=CreateAlgorithmIdentifier();
        try {
            return algId.EstimateOutputSize();
        }
        finally {
            FreeObject(ref algId);
        }
    }
    /// <summary>
    /// Saves in two passes: the first with size 0 learns the length, and the second fills the
    /// resized buffer. The identifier is freed in the finally block, while the returned bytes
    /// belong to the caller.
    /// </summary>
    protected internal byte[] SaveAlgorithmIdentifier() {
        TElECAlgorithmIdentifier algId=CreateAlgorithmIdentifier();
        byte[] result=null;
        try {
            int size=0;
            algId.SaveToBuffer(ref result, ref size);
            SBUtils.__Global.SetLength(ref result, size);
            algId.SaveToBuffer(ref result, ref size);
            SBUtils.__Global.SetLength(ref result, size);
        }
        finally {
            FreeObject(ref algId);
        }
        return result;
    }
    /// <summary>
    /// domain must exist before Reset runs, because Reset calls domain.Reset.
    /// </summary>
    public BuiltInECCryptoKey(TElCustomCryptoProvider provider):base(provider) {
        domain=new TElECDomainParameters();
        strictValidation=false;
        Reset();
    }
    /// <summary>
    /// Frees the domain object and releases the key buffers before the base class tears down.
    /// </summary>
    public override void Destroy() {
        FreeObject(ref domain);
        SBUtils.__Global.ReleaseArray(ref publicX);
        SBUtils.__Global.ReleaseArray(ref publicY);
        SBUtils.__Global.ReleaseArray(ref publicPoint);
        SBUtils.__Global.ReleaseArray(ref secretValue);
        base.Destroy();
    }
    /// <summary>
    /// Clears key material, the domain and the curve-description and raw flags. compressPoints,
    /// hybridPoints, strictValidation and hashAlgorithm keep their values.
    /// </summary>
    public override void Reset() {
        base.Reset();
        hasPublic=false;
        hasSecret=false;
        domain.Reset();
        SBUtils.__Global.SetLength(ref secretValue, 0);
        SBUtils.__Global.SetLength(ref publicX, 0);
        SBUtils.__Global.SetLength(ref publicY, 0);
        SBUtils.__Global.SetLength(ref publicPoint, 0);
        implicitCurve=false;
        specifiedCurve=false;
        rawPointFormat=false;
        validityChecked=false;
        validityResult=false;
    }
    /// <summary>
    /// The platform generator receives the curve code and OID as well as the explicit parameters.
    /// The built-in one receives only the explicit parameters. Both report sizes through the ref
    /// arguments, so callers can use them for sizing as well as filling.
    /// </summary>
    private bool GenerateKeyPair(bool usePlatform, ref int secretSize, ref int xSize, ref int ySize) {
        if(usePlatform) {
            return SBECDSA.__Global.ExternalGenerateEx(domain.A, domain.B, domain.X, domain.Y, domain.N, domain.P, domain.Curve, domain.CurveOID,
            domain.FieldType, domain.Field, ref secretValue, ref secretSize, ref publicX, ref xSize, ref publicY, ref ySize);
        }
        return SBECDSA.__Global.GenerateEx(domain.A, domain.B, domain.X, domain.Y, domain.N, domain.P, domain.FieldType, domain.Field,
        ref secretValue, ref secretSize, ref publicX, ref xSize, ref publicY, ref ySize);
    }
    /// <summary>
    /// Applies parameters first, so a curve can be chosen through them. It then drops both halves,
    /// requires a valid domain and picks platform or built-in generation. Generation runs in two
    /// passes (size, then fill) and throws if the second pass fails.
    /// </summary>
    public override void Generate(int bits, TElCPParameters parameters=null, TSBProgressFunc progressFunc=null, object data=null) {
        int xSize=0;
        int ySize=0;
        ApplyParameters(parameters);
        hasPublic=false;
        hasSecret=false;
        validityChecked=false;
        validityResult=false;
        if(!CheckDomainParameters()) {
            throw new EElBuiltInCryptoProviderError(ErrInvalidDomainParameters, "Invalid elliptic curve domain parameters");
        }
        bool usePlatform=false;
        TElBuiltInCryptoProvider provider=FCryptoProvider as TElBuiltInCryptoProvider;
        if(provider!=null) {
            TElBuiltInCryptoProviderOptions options=provider.Options as TElBuiltInCryptoProviderOptions;
            // Worked cases: with platform generation on and external generation unsupported,
            // rollback on gives false (built-in is used), while rollback off gives true and the
            // platform path is attempted anyway. With platform generation off the result is false.
            usePlatform=options.UsePlatformKeyGeneration&&(SBECDSA.__Global.ExternalGenerationSupported()||!options.RollbackToBuiltInKeyGeneration);
        }
        int secretSize=0;
        // The first pass only learns the output sizes, so its return value is not checked.
        GenerateKeyPair(usePlatform, ref secretSize, ref xSize, ref ySize);
        SBUtils.__Global.SetLength(ref secretValue, secretSize);
        SBUtils.__Global.SetLength(ref publicX, xSize);
        SBUtils.__Global.SetLength(ref publicY, ySize);
        if(!GenerateKeyPair(usePlatform, ref secretSize, ref xSize, ref ySize)) {
            throw new EElBuiltInCryptoProviderError(ErrKeyGenerationFailed, "Key generation failed");
        }
        SBUtils.__Global.SetLength(ref secretValue, secretSize);
        SBUtils.__Global.SetLength(ref publicX, xSize);
        SBUtils.__Global.SetLength(ref publicY, ySize);
        // Empties the cached encoding so the next EC_Q read re-encodes the newly generated
        // coordinates.
        SBUtils.__Global.SetLength(ref publicPoint, 0);
        hasPublic=true;
        hasSecret=true;
    }
    /// <summary>
    /// In standard format the input must be one SEQUENCE holding an algorithm-identifier SEQUENCE
    /// and an OCTET STRING with the point, and the identifier is loaded before the point is
    /// decoded. Otherwise a DER SEQUENCE of two OIDs plus a BIT STRING is tried, and anything else
    /// is taken as raw point bytes.
    /// </summary>
    public override void ImportPublic(byte[] buffer, int offset, int size, TElCPParameters parameters=null) {
        byte[] point=null;
        try {
            ApplyParameters(parameters);
            ClearPublic();
            TElASN1ConstrainedTag tag;
            // Reads the standard-format flag from the same parameter list that ApplyParameters has
            // just applied.
            if(SBCryptoProvUtils.__Global.GetBoolParameter(parameters, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false)) {
                tag=new TElASN1ConstrainedTag();
                try {
                    if(!tag.LoadFromBuffer(buffer, offset, size)) {
                        throw new EElBuiltInCryptoProviderError(ErrInvalidKeyMaterial, "Invalid key material");
                    }
                    if(tag.Count!=1||!tag.GetField(0).CheckType(TagSequence, true)||AsConstrained(tag.GetField(0)).Count!=2
                    ||!AsConstrained(tag.GetField(0)).GetField(0).CheckType(TagSequence, true)
                    ||!AsConstrained(tag.GetField(0)).GetField(1).CheckType(TagOctetString, false)) {
                        throw new EElBuiltInCryptoProviderError(ErrInvalidKeyMaterial, "Invalid key material");
                    }
                    TElASN1ConstrainedTag sequence=AsConstrained(tag.GetField(0));
                    point=AsSimple(sequence.GetField(1)).Content;
                    TElECAlgorithmIdentifier algId=new TElECAlgorithmIdentifier();
                    try {
                        algId.LoadFromTag(AsConstrained(sequence.GetField(0)));
                        LoadAlgorithmIdentifier(algId);
                    }
                    finally {
                        FreeObject(ref algId);
                    }
                }
                finally {
                    FreeObject(ref tag);
                }
                // Runs after LoadAlgorithmIdentifier, so BufferToPoint decodes the point against
                // the curve the identifier just installed.
                SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, point);
            }
            else {
                bool loaded=false;
                // The size check keeps an empty input from indexing buffer[offset]. Only input
                // starting with a SEQUENCE byte is tried as a structure.
                if(size>0&&buffer[offset]==TagSequence) {
                    tag=new TElASN1ConstrainedTag();
                    try {
                        // A positive return means a single element was parsed from the buffer.
                        if(tag.LoadFromBufferSingle(buffer, offset, size, true)>0) {
                            if(tag.Count==1&&tag.GetField(0).CheckType(TagSequence, true)
                            &&AsConstrained(tag.GetField(0)).Count==2
                            &&AsConstrained(tag.GetField(0)).GetField(0).CheckType(TagSequence, true)
                            &&AsConstrained(tag.GetField(0)).GetField(1).CheckType(TagBitString, false)
                            &&AsConstrained(AsConstrained(tag.GetField(0)).GetField(0)).Count==2
                            &&AsConstrained(AsConstrained(tag.GetField(0)).GetField(0)).GetField(0).CheckType(TagObjectId, false)
                            &&AsConstrained(AsConstrained(tag.GetField(0)).GetField(0)).GetField(1).CheckType(TagObjectId, false)) {
                                TElASN1ConstrainedTag sequence=AsConstrained(tag.GetField(0));
                                // The second OID of the algorithm SEQUENCE is taken as the curve.
                                // The first OID's value is not examined.
                                SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, AsSimple(AsConstrained(sequence.GetField(0)).GetField(1)).Content);
                                point=AsSimple(sequence.GetField(1)).Content;
                                if(Len(point)>0) {
                                    // Drops the BIT STRING's leading unused-bits byte. Example:
                                    // content 00 04 X Y becomes 04 X Y.
                                    point=SBBufferUtils.__Global.CloneArray(point, 1, Len(point)-1);
                                }
                                SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, point);
                                loaded=true;
                            }
                        }
                    }
                    finally {
                        FreeObject(ref tag);
                    }
                }
                // Reached both for non-SEQUENCE input and for a SEQUENCE that failed to parse or
                // had the wrong shape. The whole slice is then decoded as an encoded point, for
                // example 04||X||Y.
                if(!loaded) {
                    SBUtils.__Global.SetLength(ref point, size);
                    SBBufferUtils.__Global.SBMove(buffer, offset, point, 0, size);
                    SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, point);
                }
            }
        }
        finally {
            SBUtils.__Global.ReleaseArray(ref point);
        }
    }
    /// <summary>
    /// Unwraps the standard-format envelope (algorithm identifier plus OCTET STRING) if requested.
    /// The key data may then be a three-field wrapper of INTEGER, SEQUENCE{OID, OID} and OCTET
    /// STRING whose octet string holds the inner key. The key itself must be SEQUENCE{INTEGER 1,
    /// OCTET STRING d, ...} with an optional [0] curve OID and [1] public BIT STRING.
    /// </summary>
    public override void ImportSecret(byte[] buffer, int offset, int size, TElCPParameters parameters=null) {
        byte[] point=null;
        ApplyParameters(parameters);
        ClearSecret();
        bool standardFormat=SBCryptoProvUtils.__Global.GetBoolParameter(parameters, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false);
        byte[] keyData;
        if(standardFormat) {
            TElASN1ConstrainedTag wrapper=new TElASN1ConstrainedTag();
            try {
                if(!wrapper.LoadFromBuffer(buffer, offset, size)) {
                    throw new EElBuiltInCryptoProviderError(ErrInvalidKeyMaterial, "Invalid key material");
                }
                if(wrapper.Count!=1||!wrapper.GetField(0).CheckType(TagSequence, true)||AsConstrained(wrapper.GetField(0)).Count!=2
                ||!AsConstrained(wrapper.GetField(0)).GetField(0).CheckType(TagSequence, true)
                ||!AsConstrained(wrapper.GetField(0)).GetField(1).CheckType(TagOctetString, false)) {
                    throw new EElBuiltInCryptoProviderError(ErrInvalidKeyMaterial, "Invalid key material");
                }
                TElASN1ConstrainedTag sequence=AsConstrained(wrapper.GetField(0));
                keyData=AsSimple(sequence.GetField(1)).Content;
                TElECAlgorithmIdentifier algId=new TElECAlgorithmIdentifier();
                try {
                    algId.LoadFromTag(AsConstrained(sequence.GetField(0)));
                    LoadAlgorithmIdentifier(algId);
                }
                finally {
                    FreeObject(ref algId);
                }
            }
            finally {
                FreeObject(ref wrapper);
            }
        }
        else {
            // Without the standard format the slice is copied, so parsing works on its own buffer.
            keyData=SBBufferUtils.__Global.CloneArrayPtr(buffer, offset, size);
        }
        TElASN1ConstrainedTag outer=TElASN1ConstrainedTag.CreateInstance();
        TElASN1ConstrainedTag inner=TElASN1ConstrainedTag.CreateInstance();
        try {
            if(!outer.LoadFromBuffer(keyData)) {
                throw new EElCryptoKeyError(ErrInvalidKeyMaterial, "Invalid secret key");
            }
            // The parsed data must be exactly one constructed element. The type check that follows
            // guards the cast below.
            if(outer.Count!=1||!outer.GetField(0).IsConstrained) {
                throw new EElCryptoKeyError(ErrInvalidKeyMaterial, "Invalid secret key");
            }
            TElASN1CustomTag field=outer.GetField(0);
            if(!(field is TElASN1ConstrainedTag)) {
                throw new EElCryptoKeyError(ErrInvalidKeyMaterial, "Invalid secret key");
            }
            TElASN1ConstrainedTag keyTag=(TElASN1ConstrainedTag)field;
            // This matches the wrapper form. The curve is taken from its second OID, and parsing
            // continues on the SEQUENCE inside the OCTET STRING.
            if(keyTag.Count==3&&keyTag.GetField(0).CheckType(TagInteger, false)&&keyTag.GetField(1).CheckType(TagSequence, true)
            &&AsConstrained(keyTag.GetField(1)).Count==2
            &&AsConstrained(keyTag.GetField(1)).GetField(0).CheckType(TagObjectId, false)
            &&AsConstrained(keyTag.GetField(1)).GetField(1).CheckType(TagObjectId, false)
            &&keyTag.GetField(2).CheckType(TagOctetString, false)) {
                keyData=AsSimple(keyTag.GetField(2)).Content;
                if(!inner.LoadFromBuffer(keyData)) {
                    throw new EElCryptoKeyError(ErrInvalidKeyMaterial, "Invalid secret key");
                }
                if(inner.Count!=1||!inner.GetField(0).CheckType(TagSequence, true)) {
                    throw new EElCryptoKeyError(ErrInvalidKeyMaterial, "Invalid secret key");
                }
                SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, AsSimple(AsConstrained(keyTag.GetField(1)).GetField(1)).Content);
                keyTag=AsConstrained(inner.GetField(0));
            }
            // keyTag is now either the top-level SEQUENCE or the one unwrapped above. Both must
            // start with an INTEGER and an OCTET STRING.
            if(!keyTag.CheckType(TagSequence, true)||keyTag.Count<2||!keyTag.GetField(0).CheckType(TagInteger, false)
            ||!keyTag.GetField(1).CheckType(TagOctetString, false)) {
                throw new EElCryptoKeyError(ErrInvalidKeyMaterial, "Invalid secret key");
            }
            // Only version 1 is accepted. Any other value throws before the secret is stored.
            if(SBASN1Tree.__Global.ASN1ReadInteger(AsSimple(keyTag.GetField(0)))!=1) {
                throw new EElCryptoKeyError(ErrInvalidKeyMaterial, "Invalid secret key");
            }
            keyData=SBBufferUtils.__Global.CloneArray(AsSimple(keyTag.GetField(1)).Content);
            // The secret goes through SetKeyProp like other material. hasSecret is then forced
            // true even if the OCTET STRING was empty.
            SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, keyData);
            hasSecret=true;
            // Optional fields are scanned from index 2 in order. In the usual order, [0] before
            // [1], the curve OID is already set when the public point is decoded.
            if(keyTag.Count>2) {
                int count=keyTag.Count;
                for(int index=2; index<count; index++) {
                    if(keyTag.GetField(index).CheckType(TagContext1, true)) {
                        field=keyTag.GetField(index);
                        if(!(field is TElASN1ConstrainedTag)) {
                            throw new EElCryptoKeyError(ErrInvalidKeyMaterial, "Invalid secret key");
                        }
                        keyTag=(TElASN1ConstrainedTag)field;
                        if(keyTag.Count!=1||!keyTag.GetField(0).CheckType(TagBitString, false)) {
                            throw new EElCryptoKeyError(ErrInvalidKeyMaterial, "Invalid secret key");
                        }
                        // Trimming removes the BIT STRING's zero unused-bits byte in front of the
                        // point. Example: 00 04 X Y becomes 04 X Y.
                        point=SBBufferUtils.__Global.TrimLeadingZeros(AsSimple(keyTag.GetField(0)).Content);
                        SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, point);
                        // SetKeyProp(EC_Q) has already set hasPublic from the decoded coordinates.
                        // The OR only adds the raw-format case, where a non-empty point counts.
                        hasPublic=hasPublic||Len(point)>0;
                    }
                    else if(keyTag.GetField(index).CheckType(TagContext0, true)) {
                        TElASN1ConstrainedTag paramTag=AsConstrained(keyTag.GetField(index));
                        if(paramTag.Count==1&&paramTag.GetField(0).CheckType(TagObjectId, false)) {
                            byte[] curve=AsSimple(paramTag.GetField(0)).Content;
                            SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, curve);
                        }
                    }
                }
            }
        }
        finally {
            FreeObject(ref outer);
            FreeObject(ref inner);
            SBUtils.__Global.ReleaseArray(ref point);
            SBUtils.__Global.ReleaseArray(ref keyData);
        }
    }
    /// <summary>
    /// Called with size 0, it returns only an estimate: identifier size plus key length plus
    /// SizeReserve. Otherwise it writes SEQUENCE{pre-encoded algorithm identifier, OCTET STRING
    /// keyData} into buffer and throws if size is too small.
    /// </summary>
    private void SaveStandardFormat(byte[] keyData, ref byte[] buffer, ref int size) {
        if(size==0) {
            size=EstimateAlgorithmIdentifierSize()+Len(keyData)+SizeReserve;
            return;
        }
        byte[] algId=SaveAlgorithmIdentifier();
        TElASN1ConstrainedTag wrapper=new TElASN1ConstrainedTag();
        try {
            wrapper.TagId=TagSequence;
            // WriteHeader is false because algId already holds a complete DER element. Its bytes
            // are emitted as they are, without a second header.
            TElASN1SimpleTag item=AsSimple(wrapper.GetField(wrapper.AddField(false)));
            item.Content=algId;
            item.WriteHeader=false;
            item=AsSimple(wrapper.GetField(wrapper.AddField(false)));
            item.TagId=TagOctetString;
            item.Content=keyData;
            if(!wrapper.SaveToBuffer(ref buffer, ref size)) {
                throw new EElBuiltInCryptoProviderError(ErrBufferTooSmall, "Buffer too small");
            }
        }
        finally {
            FreeObject(ref wrapper);
        }
    }
    /// <summary>
    /// Reports size 0 when there is no public half. In standard format it defers to
    /// SaveStandardFormat. Otherwise it copies the encoded point, or reports the needed length
    /// without copying when size is too small. Example: a 65-byte point with size 0 yields size 65
    /// and no copy.
    /// </summary>
    public override void ExportPublic(ref byte[] buffer, int offset, ref int size, TElCPParameters parameters=null) {
        byte[] point=null;
        try {
            if(!hasPublic) {
                size=0;
                return;
            }
            // GetKeyProp(EC_Q) returns the cached encoding or builds it from X/Y with the current
            // compression flags.
            point=GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
            if(SBCryptoProvUtils.__Global.GetBoolParameter(parameters, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false)) {
                SaveStandardFormat(point, ref buffer, ref size);
            }
            else {
                if(Len(point)>size) {
                    size=Len(point);
                    return;
                }
                size=Len(point);
                SBBufferUtils.__Global.SBMove(point, 0, buffer, offset, size);
            }
        }
        finally {
            SBUtils.__Global.ReleaseArray(ref point);
        }
    }
    /// <summary>
    /// Builds an ECPrivateKey-shaped SEQUENCE of INTEGER 1, OCTET STRING d, an optional [0] holding
    /// the curve OID, and [1] holding a BIT STRING with the public point. The result is then
    /// wrapped or copied according to the standard-format flag.
    /// </summary>
    public override void ExportSecret(ref byte[] buffer, int offset, ref int size, TElCPParameters parameters=null) {
        byte[] publicKeyBits=null;
        if(!hasSecret) {
            size=0;
            return;
        }
        bool standardFormat=SBCryptoProvUtils.__Global.GetBoolParameter(parameters, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false);
        bool saveParams=SBCryptoProvUtils.__Global.GetBoolParameter(parameters, SBCryptoProv.__Global.SB_KEYPROP_SAVE_EC_PK_PARAMS, false);
        byte[] secret=GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
        byte[] encoded=GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
        // The public point gets a leading zero byte, the BIT STRING unused-bits count. Example: a
        // 65-byte point becomes 66 bytes of content.
        SBUtils.__Global.SetLength(ref publicKeyBits, Len(encoded)+1);
        publicKeyBits[0]=0;
        SBBufferUtils.__Global.SBMove(encoded, 0, publicKeyBits, 1, Len(encoded));
        TElASN1ConstrainedTag root=TElASN1ConstrainedTag.CreateInstance();
        try {
            root.AddField(true);
            TElASN1ConstrainedTag keySequence=AsConstrained(root.GetField(0));
            keySequence.TagId=TagSequence;
            keySequence.AddField(false);
            SBASN1Tree.__Global.ASN1WriteInteger(AsSimple(keySequence.GetField(0)), 1);
            keySequence.AddField(false);
            keySequence.GetField(1).TagId=TagOctetString;
            AsSimple(keySequence.GetField(1)).Content=SBBufferUtils.__Global.CloneArray(secret);
            // The [0] curve field is written only for a built-in provider and a named curve OID,
            // and only when the provider option or the per-call parameter asks for it.
            bool writeCurve=FCryptoProvider is TElBuiltInCryptoProvider&&Len(domain.CurveOID)>0
            &&((FCryptoProvider.Options as TElBuiltInCryptoProviderOptions).SaveECPrivateKeyParameters||saveParams);
            int publicIndex;
            if(writeCurve) {
                keySequence.AddField(true);
                keySequence.GetField(2).TagId=TagContext0;
                TElASN1ConstrainedTag paramTag=AsConstrained(keySequence.GetField(2));
                paramTag.AddField(false);
                AsSimple(paramTag.GetField(0)).TagId=TagObjectId;
                AsSimple(paramTag.GetField(0)).Content=domain.CurveOID;
                // The [1] public field moves to index 3 when [0] is present, otherwise it sits at
                // index 2.
                publicIndex=3;
            }
            else {
                publicIndex=2;
            }
            keySequence.AddField(true);
            keySequence.GetField(publicIndex).TagId=TagContext1;
            TElASN1ConstrainedTag publicTag=AsConstrained(keySequence.GetField(publicIndex));
            publicTag.AddField(false);
            publicTag.GetField(0).TagId=TagBitString;
            AsSimple(publicTag.GetField(0)).Content=publicKeyBits;
            // The inner SEQUENCE is encoded in two passes and then wrapped with the algorithm
            // identifier. This path honours the size-0 estimate query of SaveStandardFormat.
            if(standardFormat) {
                int keySize=0;
                root.GetField(0).SaveToBuffer(ref encoded, ref keySize);
                SBUtils.__Global.SetLength(ref encoded, keySize);
                root.GetField(0).SaveToBuffer(ref encoded, ref keySize);
                SBUtils.__Global.SetLength(ref encoded, keySize);
                SaveStandardFormat(encoded, ref buffer, ref size);
            }
            else {
                // Encodes into a scratch buffer of the caller's size and copies only on success.
                // As the two-pass calls elsewhere show, a failed SaveToBuffer leaves the required
                // length in size, so a null buffer acts as a size query while a real but short
                // buffer throws.
                SBUtils.__Global.SetLength(ref encoded, size);
                if(root.GetField(0).SaveToBuffer(ref encoded, ref size)) {
                    SBBufferUtils.__Global.SBMove(encoded, 0, buffer, offset, size);
                }
                else if(buffer!=null) {
                    throw new EElBuiltInCryptoProviderError(ErrBufferTooSmall, "Buffer too small");
                }
            }
        }
        finally {
            FreeObject(ref root);
            SBUtils.__Global.ReleaseArray(ref publicKeyBits);
            SBUtils.__Global.ReleaseArray(ref secret);
        }
    }
    /// <summary>
    /// Makes an independent key on the same provider. The curve OID is copied when present, and the
    /// explicit domain fields only for an explicit curve without an OID. Coordinates, cached point
    /// and secret are copied buffer by buffer, along with the validation and format flags and the
    /// cached validity verdict.
    /// </summary>
    public override TElCustomCryptoKey Clone(TElCPParameters parameters=null) {
        BuiltInECCryptoKey copy=new BuiltInECCryptoKey(FCryptoProvider);
        copy.hasPublic=hasPublic;
        copy.hasSecret=hasSecret;
        if(Len(domain.CurveOID)>0) {
            copy.domain.CurveOID=SBBufferUtils.__Global.CloneArray(domain.CurveOID);
        }
        if(domain.Curve==CurveExplicit&&Len(domain.CurveOID)==0) {
            copy.domain.Field=domain.Field;
            copy.domain.FieldType=domain.FieldType;
            if(domain.FieldType==FieldTypePrime) {
                copy.domain.P=SBBufferUtils.__Global.CloneArray(domain.P);
            }
            else {
                copy.domain.M=domain.M;
                copy.domain.K1=domain.K1;
                copy.domain.K2=domain.K2;
                copy.domain.K3=domain.K3;
                copy.domain.K4=domain.K4;
            }
            copy.domain.A=SBBufferUtils.__Global.CloneArray(domain.A);
            copy.domain.B=SBBufferUtils.__Global.CloneArray(domain.B);
            copy.domain.N=SBBufferUtils.__Global.CloneArray(domain.N);
            copy.domain.X=SBBufferUtils.__Global.CloneArray(domain.X);
            copy.domain.Y=SBBufferUtils.__Global.CloneArray(domain.Y);
            copy.domain.H=domain.H;
            copy.domain.Seed=SBBufferUtils.__Global.CloneArray(domain.Seed);
        }
        copy.publicX=SBBufferUtils.__Global.CloneArray(publicX);
        copy.publicY=SBBufferUtils.__Global.CloneArray(publicY);
        copy.publicPoint=SBBufferUtils.__Global.CloneArray(publicPoint);
        copy.secretValue=SBBufferUtils.__Global.CloneArray(secretValue);
        copy.strictValidation=strictValidation;
        copy.hashAlgorithm=hashAlgorithm;
        copy.implicitCurve=implicitCurve;
        copy.specifiedCurve=specifiedCurve;
        copy.rawPointFormat=rawPointFormat;
        copy.validityChecked=validityChecked;
        copy.validityResult=validityResult;
        return copy;
    }
    /// <summary>
    /// Clones the whole key and then drops the secret from the copy, leaving the source key
    /// unchanged.
    /// </summary>
    public override TElCustomCryptoKey ClonePublic(TElCPParameters parameters=null) {
        TElCustomCryptoKey copy=Clone(parameters);
        (copy as BuiltInECCryptoKey).ClearSecret();
        return copy;
    }
    /// <summary>
    /// Drops the coordinates and the validity cache. publicPoint is not emptied here.
    /// </summary>
    public override void ClearPublic() {
        hasPublic=false;
        SBUtils.__Global.SetLength(ref publicX, 0);
        SBUtils.__Global.SetLength(ref publicY, 0);
        validityChecked=false;
        validityResult=false;
    }
    /// <summary>
    /// Empties the secret scalar and clears the validity cache.
    /// </summary>
    public override void ClearSecret() {
        hasSecret=false;
        SBUtils.__Global.SetLength(ref secretValue, 0);
        validityChecked=false;
        validityResult=false;
    }
    /// <summary>
    /// Starts from a copy of defaultValue, or an empty array. Branches that find nothing to return
    /// leave that fallback in place, for example an empty P. Ids this class does not handle go to
    /// the base class with the original default.
    /// </summary>
    public override byte[] GetKeyProp(byte[] propId, byte[] defaultValue=null) {
        byte[] result;
        if(Len(defaultValue)>0) {
            result=SBBufferUtils.__Global.CloneArray(defaultValue);
        }
        else {
            result=SBUtils.__Global.EmptyArray();
        }
        if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_STRICT_VALIDATION)) {
            result=SBCryptoProvUtils.__Global.GetBufferFromBool(strictValidation);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE)) {
            result=SBBufferUtils.__Global.CloneArray(domain.CurveOID);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT)) {
            result=SBCryptoProvUtils.__Global.GetBufferFromInteger(domain.Curve);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD)) {
            // Only the custom field has an OID form here. Any other Field value returns the
            // default.
            if(domain.Field==FieldCustom) {
                result=SBConstants.__Global.SB_OID_FLD_CUSTOM;
            }
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT)) {
            result=SBCryptoProvUtils.__Global.GetBufferFromInteger(domain.Field);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_BITS)) {
            result=SBCryptoProvUtils.__Global.GetBufferFromInteger(domain.FieldBits);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_SUBGROUP_BITS)) {
            result=SBCryptoProvUtils.__Global.GetBufferFromInteger(domain.SubgroupBits);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE)) {
            // Field types other than prime and binary fall through to the default value.
            if(domain.FieldType==FieldTypePrime) {
                result=SBConstants.__Global.SB_OID_FLD_TYPE_FP;
            }
            else if(domain.FieldType==FieldTypeBinary) {
                result=SBConstants.__Global.SB_OID_FLD_TYPE_F2M;
            }
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT)) {
            result=SBCryptoProvUtils.__Global.GetBufferFromInteger(domain.FieldType);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_H)) {
            result=SBCryptoProvUtils.__Global.GetBufferFromInteger(domain.H);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K1)) {
            result=SBCryptoProvUtils.__Global.GetBufferFromInteger(domain.K1);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K2)) {
            result=SBCryptoProvUtils.__Global.GetBufferFromInteger(domain.K2);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K3)) {
            result=SBCryptoProvUtils.__Global.GetBufferFromInteger(domain.K3);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K4)) {
            result=SBCryptoProvUtils.__Global.GetBufferFromInteger(domain.K4);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_M)) {
            result=SBCryptoProvUtils.__Global.GetBufferFromInteger(domain.M);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_P)) {
            if(Len(domain.P)>0) {
                result=SBBufferUtils.__Global.CloneArray(domain.P);
            }
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_A)) {
            if(Len(domain.A)>0) {
                result=SBBufferUtils.__Global.CloneArray(domain.A);
            }
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_B)) {
            if(Len(domain.B)>0) {
                result=SBBufferUtils.__Global.CloneArray(domain.B);
            }
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_N)) {
            if(Len(domain.N)>0) {
                result=SBBufferUtils.__Global.CloneArray(domain.N);
            }
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_X)) {
            if(Len(domain.X)>0) {
                result=SBBufferUtils.__Global.CloneArray(domain.X);
            }
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_Y)) {
            if(Len(domain.Y)>0) {
                result=SBBufferUtils.__Global.CloneArray(domain.Y);
            }
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_BP)) {
            // Encodes the base point from domain.X/Y with the current compression flags. The
            // default stays when either coordinate is missing.
            if(Len(domain.X)>0&&Len(domain.Y)>0) {
                EncodePoint(domain.X, domain.Y, ref result);
            }
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_QX)) {
            if(hasPublic&&Len(publicX)>0) {
                result=SBBufferUtils.__Global.CloneArray(publicX);
            }
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_QY)) {
            if(hasPublic&&Len(publicY)>0) {
                result=SBBufferUtils.__Global.CloneArray(publicY);
            }
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_Q)) {
            // Returns a copy of the cached encoding when present. Otherwise it encodes X/Y,
            // returns the result and caches it. In raw mode without coordinates it returns a copy
            // of the stored bytes, and with no public half the default is returned.
            if(hasPublic) {
                if(Len(publicX)>0&&Len(publicY)>0) {
                    if(Len(publicPoint)>0) {
                        SBUtils.__Global.SetLength(ref result, Len(publicPoint));
                        SBBufferUtils.__Global.SBMove(publicPoint, 0, result, 0, Len(publicPoint));
                        // The early return hands back a separate copy, so a caller cannot alter
                        // the cache.
                        return result;
                    }
                    int pointSize=EncodePoint(publicX, publicY, ref result);
                    if(pointSize>0) {
                        SBUtils.__Global.SetLength(ref publicPoint, pointSize);
                        SBBufferUtils.__Global.SBMove(result, 0, publicPoint, 0, pointSize);
                    }
                }
                else if(rawPointFormat&&Len(publicPoint)>0) {
                    result=SBBufferUtils.__Global.CloneArray(publicPoint);
                }
            }
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_SEED)) {
            result=SBBufferUtils.__Global.CloneArray(domain.Seed);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_D)) {
            if(hasSecret&&Len(secretValue)>0) {
                result=SBBufferUtils.__Global.CloneArray(secretValue);
            }
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS)) {
            result=SBCryptoProvUtils.__Global.GetBufferFromBool(compressPoints);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS)) {
            result=SBCryptoProvUtils.__Global.GetBufferFromBool(hybridPoints);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_RAW_POINT_FORMAT)) {
            result=SBCryptoProvUtils.__Global.GetBufferFromBool(rawPointFormat);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM)) {
            result=SBConstants.__Global.GetOIDByHashAlgorithm(hashAlgorithm);
        }
        else {
            result=base.GetKeyProp(propId, defaultValue);
        }
        return result;
    }
    /// <summary>
    /// Dispatches on the property id. Any call, even one for an id passed on to the base class,
    /// clears the validity cache. The temporary base-point buffers are released at the end.
    /// </summary>
    public override void SetKeyProp(byte[] propId, byte[] value) {
        byte[] baseX=null;
        byte[] baseY=null;
        validityChecked=false;
        validityResult=false;
        if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_STRICT_VALIDATION)) {
            strictValidation=SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE)) {
            domain.CurveOID=value;
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT)) {
            domain.Curve=SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD)) {
            // Only the custom-field OID is accepted. Any other value throws and leaves
            // domain.Field unchanged.
            if(SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_FLD_CUSTOM)) {
                domain.Field=FieldCustom;
            }
            else {
                throw new EElBuiltInCryptoProviderError(ErrUnsupportedPropertyValue, "Unknown elliptic curve field");
            }
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT)) {
            domain.Field=SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE)) {
            // Maps the two known field-type OIDs to their integer codes. Anything else throws.
            if(SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_FLD_TYPE_FP)) {
                domain.FieldType=FieldTypePrime;
            }
            else if(SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_FLD_TYPE_F2M)) {
                domain.FieldType=FieldTypeBinary;
            }
            else {
                throw new EElBuiltInCryptoProviderError(ErrUnsupportedPropertyValue, "Unknown elliptic curve field");
            }
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT)) {
            domain.FieldType=SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_P)) {
            domain.P=SBBufferUtils.__Global.CloneArray(value);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_M)) {
            domain.M=SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K1)) {
            domain.K1=SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K2)) {
            domain.K2=SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K3)) {
            domain.K3=SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K4)) {
            domain.K4=SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_A)) {
            domain.A=SBBufferUtils.__Global.CloneArray(value);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_B)) {
            domain.B=SBBufferUtils.__Global.CloneArray(value);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_N)) {
            domain.N=SBBufferUtils.__Global.CloneArray(value);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_H)) {
            domain.H=SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_X)) {
            domain.X=SBBufferUtils.__Global.CloneArray(value);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_Y)) {
            domain.Y=SBBufferUtils.__Global.CloneArray(value);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_SEED)) {
            domain.Seed=SBBufferUtils.__Global.CloneArray(value);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_BP)) {
            int xSize=0;
            int ySize=0;
            SBECCommon.__Global.BufferToPoint(value, domain, ref baseX, ref xSize, ref baseY, ref ySize);
            if(xSize==0||ySize==0) {
                throw new EElBuiltInCryptoProviderError(ErrUnsupportedPropertyValue, "Unsupported property value ({0})", SBStrUtils.__Global.UTF8ToStr(SBCryptoProv.__Global.SB_KEYPROP_EC_BP));
            }
            SBUtils.__Global.SetLength(ref baseX, xSize);
            SBUtils.__Global.SetLength(ref baseY, ySize);
            SBECCommon.__Global.BufferToPoint(value, domain, ref baseX, ref xSize, ref baseY, ref ySize);
            SBUtils.__Global.SetLength(ref baseX, xSize);
            SBUtils.__Global.SetLength(ref baseY, ySize);
            domain.X=baseX;
            domain.Y=baseY;
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_QX)) {
            // Changing one coordinate invalidates the cached encoding. hasPublic becomes true only
            // once both coordinates are non-empty: after setting QX alone it is false, and after
            // QY as well it is true.
            publicX=SBBufferUtils.__Global.CloneArray(value);
            SBUtils.__Global.SetLength(ref publicPoint, 0);
            hasPublic=Len(publicX)>0&&Len(publicY)>0;
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_QY)) {
            publicY=SBBufferUtils.__Global.CloneArray(value);
            SBUtils.__Global.SetLength(ref publicPoint, 0);
            hasPublic=Len(publicX)>0&&Len(publicY)>0;
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_Q)) {
            // An empty value is ignored and leaves the current public half as it was.
            if(Len(value)<1) {
                return;
            }
            // Raw mode stores the bytes without decoding or checking them, and leaves X and Y as
            // they were.
            if(rawPointFormat) {
                publicPoint=SBBufferUtils.__Global.CloneArray(value);
                hasPublic=true;
                return;
            }
            // The format byte is read before decoding, because it sets the compression flags
            // afterwards.
            byte pointFormat=value[0];
            int xSize=0;
            int ySize=0;
            SBECCommon.__Global.BufferToPoint(value, domain, ref publicX, ref xSize, ref publicY, ref ySize);
            // When the decode yields nothing, the error says "unknown curve" if the domain itself
            // fails its check, and gives a generic message otherwise.
            if(xSize==0||ySize==0) {
                if(!domain.Check()) {
                    throw new EElBuiltInCryptoProviderError(ErrUnsupportedPropertyValue, "Unsupported property value ({0}): Unknown elliptic curve", SBStrUtils.__Global.UTF8ToStr(SBCryptoProv.__Global.SB_KEYPROP_EC_Q));
                }
                throw new EElBuiltInCryptoProviderError(ErrUnsupportedPropertyValue, "Unsupported property value ({0})", SBStrUtils.__Global.UTF8ToStr(SBCryptoProv.__Global.SB_KEYPROP_EC_Q));
            }
            SBUtils.__Global.SetLength(ref publicX, xSize);
            SBUtils.__Global.SetLength(ref publicY, ySize);
            SBECCommon.__Global.BufferToPoint(value, domain, ref publicX, ref xSize, ref publicY, ref ySize);
            SBUtils.__Global.SetLength(ref publicX, xSize);
            SBUtils.__Global.SetLength(ref publicY, ySize);
            hasPublic=Len(publicX)>0&&Len(publicY)>0;
            // Caches the exact input bytes, so a later EC_Q read returns the same encoding the
            // caller supplied.
            SBUtils.__Global.SetLength(ref publicPoint, Len(value));
            SBBufferUtils.__Global.SBMove(value, 0, publicPoint, 0, Len(value));
            // A compressed point sets compressPoints and leaves hybridPoints unchanged. A hybrid
            // point sets both, and any other format clears both.
            if(pointFormat==PointCompressedEven||pointFormat==PointCompressedOdd) {
                compressPoints=true;
            }
            else if(pointFormat==PointHybridEven||pointFormat==PointHybridOdd) {
                compressPoints=true;
                hybridPoints=true;
            }
            else {
                compressPoints=false;
                hybridPoints=false;
            }
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_D)) {
            // hasSecret follows the length, so an empty value unloads the secret.
            secretValue=SBBufferUtils.__Global.CloneArray(value);
            hasSecret=Len(secretValue)>0;
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS)) {
            compressPoints=SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS)) {
            hybridPoints=SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_RAW_POINT_FORMAT)) {
            rawPointFormat=SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
        }
        else if(SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM)) {
            hashAlgorithm=SBConstants.__Global.GetHashAlgorithmByOID(value);
        }
        else {
            base.SetKeyProp(propId, value);
        }
        SBUtils.__Global.ReleaseArray(ref baseX);
        SBUtils.__Global.ReleaseArray(ref baseY);
    }
    /// <summary>
    /// No asynchronous work is started by this key, so this reports false.
    /// </summary>
    public override bool AsyncOperationFinished() {
        return false;
    }
    /// <summary>
    /// Compares algorithm, curve, parameters and both key halves; the secrets must match as well
    /// unless publicOnly is set. A raw-format key is also compared by its encoded point.
    /// </summary>
    public override bool Equals(TElCustomCryptoKey key, bool publicOnly, TElCPParameters parameters=null) {
        byte[] other=null;
        try {
            if(Algorithm!=key.Algorithm) {
                return false;
            }
            // Curves are compared by their integer codes from GetKeyProp, then each explicit
            // domain buffer is compared against the other key's property value.
            bool result=SBBufferUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null), key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null));
            other=key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
            result=result&&SameBuffer(domain.P, other);
            other=key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
            result=result&&SameBuffer(domain.A, other);
            other=key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
            result=result&&SameBuffer(domain.B, other);
            other=key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
            result=result&&SameBuffer(domain.N, other);
            other=key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
            result=result&&SameBuffer(domain.X, other);
            other=key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
            result=result&&SameBuffer(domain.Y, other);
            other=key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
            // With publicOnly the secret comparison is skipped entirely.
            result=result&&(publicOnly||SameBuffer(secretValue, other));
            other=key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
            result=result&&SameBuffer(publicX, other);
            other=key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
            result=result&&SameBuffer(publicY, other);
            // In raw mode the coordinates are empty on both sides, so the encoded points are
            // compared as well.
            if(rawPointFormat) {
                other=key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
                result=result&&SameBuffer(publicPoint, other);
            }
            return result;
        }
        finally {
            SBUtils.__Global.ReleaseArray(ref other);
        }
    }
    /// <summary>
    /// Performs the same algorithm, curve, domain and coordinate comparison as Equals, but never
    /// looks at the secret and does not compare raw-format points.
    /// </summary>
    public override bool Matches(TElCustomCryptoKey key, TElCPParameters parameters=null) {
        byte[] other=null;
        try {
            if(Algorithm!=key.Algorithm) {
                return false;
            }
            bool result=SBBufferUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null), key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null));
            other=key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
            result=result&&SameBuffer(domain.P, other);
            other=key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
            result=result&&SameBuffer(domain.A, other);
            other=key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
            result=result&&SameBuffer(domain.B, other);
            other=key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
            result=result&&SameBuffer(domain.N, other);
            other=key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
            result=result&&SameBuffer(domain.X, other);
            other=key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
            result=result&&SameBuffer(domain.Y, other);
            other=key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
            result=result&&SameBuffer(publicX, other);
            other=key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
            result=result&&SameBuffer(publicY, other);
            return result;
        }
        finally {
            SBUtils.__Global.ReleaseArray(ref other);
        }
    }
    /// <summary>
    /// Returns the shared metaclass instance, through which the provider can learn this type and
    /// create new instances.
    /// </summary>
    public override TElCustomCryptoKey.MetaClass GetMetaClass() {
        return KeyMetaClass.Instance;
    }
    public sealed class KeyMetaClass:TElBuiltInCryptoKey.MetaClass
    {
        internal static readonly KeyMetaClass Instance;
        public KeyMetaClass() {
        }
        public override System.Type get_ActualType() {
            return typeof(BuiltInECCryptoKey);
        }
        /// <summary>
        /// The single shared instance is created once by the static constructor and reused by
        /// GetMetaClass.
        /// </summary>
        static KeyMetaClass() {
            Instance=new KeyMetaClass();
        }
        public override object @new(TElCustomCryptoProvider provider) {
            return new BuiltInECCryptoKey(provider);
        }
    }
}
}
