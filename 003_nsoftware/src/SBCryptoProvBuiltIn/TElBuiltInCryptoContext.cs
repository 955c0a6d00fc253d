/*
 * Wraps one operation of the built-in provider in a context object that holds one engine: a
 * symmetric cipher, a public-key engine or a hash/MAC function. Init picks the engine from the
 * algorithm's class and records the choice in FContextType. Both constructors set FProvider and
 * then call Init, which builds the engine, attaches the key and replays each supplied parameter
 * through SetContextProp. After that, the size getters, EstimateOutputSize, Clone, GetContextProp
 * and SetContextProp all branch on FContextType and forward to the live engine, throwing when a
 * request does not fit that kind. Destroy frees whichever engine FContextType names.
 */
namespace SBCryptoProvBuiltIn
{
    /// <summary>
    /// Context of the built-in provider. FContextType decides which of FSymCrypto, FPKICrypto and
    /// FHashFunction is in use, because Init fills only the field that matches it and every member
    /// reads FContextType before touching an engine.
    /// </summary>
    internal class TElBuiltInCryptoContext : SBCryptoProv.TElCustomCryptoContext
{
    /// <summary>
    /// Stays cctUndefined until Init reaches the branch for a known algorithm class. Destroy and
    /// every getter use it to choose an engine, so it must always agree with whichever engine field
    /// was filled.
    /// </summary>
    protected internal TSBBuiltInCryptoContextType FContextType;
    /// <summary>
    /// Engine for both plain hash and MAC contexts, which share cctHash. Init builds it, Clone
    /// replaces it in the new context with a copy, and Destroy frees it.
    /// </summary>
    protected internal SBCryptoProvBuiltInHash.TElBuiltInHashFunction FHashFunction;
    /// <summary>
    /// Cipher engine for cctSymCrypto contexts. Init creates it through a provider factory and then
    /// hands it the key as KeyMaterial.
    /// </summary>
    protected internal SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto FSymCrypto;
    /// <summary>
    /// Public-key engine for cctPKICrypto contexts. The concrete subclass chosen by Init's switch
    /// decides which property branches of GetContextProp and SetContextProp accept a request.
    /// </summary>
    protected internal SBCryptoProvBuiltInPKI.TElBuiltInPublicKeyCrypto FPKICrypto;
    protected internal byte[] FSpool;
    /// <summary>
    /// Algorithm constant passed to Init. It is stored only after the engine was built, so an Init
    /// that throws does not change it.
    /// </summary>
    protected internal int FAlgorithm;
    protected internal int FMacAlgorithm;
    /// <summary>
    /// Operation the context performs. Init resets it to ccoUndefined and sets ccoHash for hash and
    /// MAC contexts. EstimateOutputSize reads it both to reserve padding room and to tell the
    /// public-key engine which operation to size.
    /// </summary>
    protected internal SBCryptoProvBuiltIn.TSBBuiltInCryptoContextOperation FOperation;
    /// <summary>
    /// Throws 88071 when the provider sets a positive MaxPublicKeySize and the key has more bits
    /// than that. For example, a limit of 4096 rejects an 8192-bit key and accepts a 4096-bit one.
    /// A limit of 0 or below, or a null provider, turns the check off.
    /// </summary>
    protected internal void  CheckKeyLength( SBCryptoProv.TElCustomCryptoKey Key) 
    {
        if (FProvider!= null) 
        {
            if ((FProvider.Options.MaxPublicKeySize > 0) && (Key.Bits > FProvider.Options.MaxPublicKeySize))
                throw new EElBuiltInCryptoProviderError(88071, "Public key is too long");
        }
    }
    
    protected internal override int  GetAlgorithm() 
    {
        int result;
        result = FAlgorithm;
        return result;
    }

    /// <summary>
    /// Asks the provider to classify the stored algorithm, so FProvider must be set; both
    /// constructors assign it before Init runs.
    /// </summary>
    protected internal override int  GetAlgorithmClass() 
    {
        int result;
        result = FProvider.GetAlgorithmClass(FAlgorithm);
        return result;
    }

    /// <summary>
    /// Tests the algorithm's class in a fixed order: symmetric, then public key, then hash, then
    /// MAC; anything else throws 88081. The first test that passes wins. Once the engine exists and
    /// FContextType is set, FAlgorithm is stored and each AParams entry goes through
    /// SetContextProp, which needs FContextType set to route it. Only the symmetric branch uses
    /// Mode.
    /// </summary>
    protected internal void  Init( int Algorithm,  int Mode,  SBCryptoProv.TElCustomCryptoKey Key,  SBCryptoProv.TElCPParameters AParams) 
    {
        SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory symFactory;
        int macAlgorithm;
        int I;
        int stop;

        // Reset first, so that if a branch throws, FContextType stays undefined and Destroy frees
        // no engine.
        FContextType = SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctUndefined;
        FOperation = SBCryptoProvBuiltIn.TSBBuiltInCryptoContextOperation.ccoUndefined;
        if (SBConstants.__Global.IsSymmetricKeyAlgorithm( Algorithm)) 
        {
            // The symmetric path needs the built-in provider's factory, so a provider of any other
            // class is refused with 88075 before anything is created.
            if (!(FProvider is TElBuiltInCryptoProvider))
                throw new EElBuiltInCryptoProviderError(88075, "Invalid cryptographic provider");

            // The factory is needed only to create FSymCrypto. The finally block frees it whether
            // or not creation succeeds, while the cipher it produced stays owned by this context.
            symFactory = (FProvider as TElBuiltInCryptoProvider).CreateSymmetricCryptoFactory() as SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory;
            try 
            {
                // -1 means no MAC algorithm was requested, which selects the two-argument
                // CreateInstance below.
                macAlgorithm = -1;
                if (AParams!=null) 
                {
                    stop = AParams.Count - 1;
                    I = 0;
                    if (I<=stop) 
                    {
                    	stop++;
                        do 
                        {
                            // Only the first entry whose OID equals SB_CTXPROP_MACALGORITHM is
                            // used; break ends the scan, so a later duplicate has no effect here.
                            if (SBBufferUtils.__Global.CompareContent(AParams.get_OIDs(I), (byte[])(SBCryptoProv.__Global.SB_CTXPROP_MACALGORITHM))) 
                            {
                                // The entry's value buffer is decoded as an integer algorithm
                                // constant for the three-argument CreateInstance.
                                macAlgorithm = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(AParams[I], 0);
                                break;
                            }
                            I = I + 1;
                        } while(I!=stop);
                    }
                }
                // The provider's mode constant becomes the engine's mode enumeration through
                // ConvertSymmetricCipherMode. GetMode applies the reverse conversion.
                if (macAlgorithm == -1) 
                    FSymCrypto = symFactory.CreateInstance(Algorithm, __Global.ConvertSymmetricCipherMode(Mode));
                else 
                    FSymCrypto = symFactory.CreateInstance(Algorithm, macAlgorithm, __Global.ConvertSymmetricCipherMode(Mode));
                // The type is recorded as soon as FSymCrypto exists, so from here on Destroy and
                // the getters treat this as a cipher context.
                FContextType = SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto;
                FSymCrypto.KeyMaterial = Key;
            }
            finally
            {
                // FreeAndNil takes an object reference, so the factory passes through a temporary
                // and the nulled value is written back to the typed local.
                object obj = symFactory;
                SBUtils.__Global.FreeAndNil(ref obj);
                symFactory = (SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory)obj;
            }
        }
        else
        if (SBConstants.__Global.IsPublicKeyAlgorithm( Algorithm)) 
        {
            // The size limit is checked before any engine is created, so an over-long key fails
            // with 88071 and leaves the context undefined.
            CheckKeyLength( Key);
            // Each listed algorithm constant selects one concrete public-key engine class. A
            // constant outside these cases leaves FPKICrypto null.
            switch (Algorithm)
            {
                case 29697:
                    FPKICrypto = new SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto();
                    break;
                case 29698:
                    FPKICrypto = new SBCryptoProvBuiltInPKI.TElBuiltInDSAPublicKeyCrypto();
                    break;
                case 29699:
                    FPKICrypto = new SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto();
                    break;
                case 29702:
                    FPKICrypto = new SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto();
                    break;
                case 29703:
                    FPKICrypto = new SBCryptoProvBuiltInPKI.TElBuiltInDHPublicKeyCrypto();
                    break;
                case 29705:
                    FPKICrypto = new SBCryptoProvBuiltInPKI.TElBuiltInECDHPublicKeyCrypto();
                    break;
                case 29707:
                    FPKICrypto = new SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto();
                    break;
                case 29700:
                    FPKICrypto = new SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto();
                    break;
                case 29701:
                    FPKICrypto = new SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto();
                    break;
                case 29706:
                    FPKICrypto = new SBCryptoProvBuiltInPKI.TElBuiltInMLDSAPublicKeyCrypto();
                    break;
                case 29708:
                    FPKICrypto = new SBCryptoProvBuiltInPKI.TElBuiltInMLKEMPublicKeyCrypto();
                    break;
                default:
                    FPKICrypto = null;
                    break;
            }
            // The key goes onto the new engine right after the type is recorded; GetKeySize later
            // reads its Bits.
            FContextType = SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto;
            FPKICrypto.KeyMaterial = Key;
            // Only the RSA engine takes the provider's AutoVerifyCreatedSignatures and
            // HardwareCryptoUsePolicy options here; no other public-key engine is configured from
            // options in this method.
            if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto) 
            {
                (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).AutoVerifyCreatedSignatures = ((FProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).AutoVerifyCreatedSignatures;
                (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HardwareCryptoUsePolicy = ((FProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy;
            }
        }
        else
        if (SBConstants.__Global.IsHashAlgorithm( Algorithm)) 
        {
            // A plain hash gets no parameters and no key when it is built. AParams still reach it
            // through SetContextProp at the end of Init, which hands them to SetHashFunctionProp.
            FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(Algorithm, ((FProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, null, null);
            FContextType = SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctHash;
            // Hash contexts fix their operation as ccoHash here. Cipher and public-key contexts
            // leave it as ccoUndefined in Init.
            FOperation = SBCryptoProvBuiltIn.TSBBuiltInCryptoContextOperation.ccoHash;
        }
        else
        if (SBConstants.__Global.IsMACAlgorithm( Algorithm)) 
        {
            // A MAC must be keyed with the built-in MAC key class. Any other key, null included,
            // fails with 88070 before the hash object is built.
            if (!(Key is SBCryptoProvBuiltInHash.TElBuiltInMACKey))
                throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
            // Unlike the plain hash branch, both AParams and Key go to the constructor here. The
            // same AParams are then also applied one by one through SetContextProp below.
            FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(Algorithm, ((FProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, AParams, Key);
            FContextType = SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctHash;
            FOperation = SBCryptoProvBuiltIn.TSBBuiltInCryptoContextOperation.ccoHash;
        }
        else
        	throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
        // Stored only after a branch succeeded, so GetAlgorithm never reports an algorithm whose
        // engine was not built.
        FAlgorithm = Algorithm;
        // Same 0..Count - 1 loop as above, so parameters are applied in list order. Order matters:
        // on an RSA engine, setting the hash algorithm resets the crypto type to PKCS#1. A hash
        // algorithm entry must therefore come before an algorithm scheme entry for OAEP or PSS to
        // survive.
        if (AParams != null)
        {
            stop = AParams.Count - 1;
            I = 0;
            if (I<=stop) 
            {
            	stop++;
                do 
                {
                    // Each entry goes through SetContextProp, including the MAC algorithm entry
                    // already read above. For cipher and public-key contexts, an OID that matches
                    // no branch there is ignored without error.
                    SetContextProp( AParams.get_OIDs(I), AParams[I]);
                    I = I + 1;
                } while(I!=stop);
            }
        }
    }

    /// <summary>
    /// Cipher contexts report the engine's KeySize, and public-key contexts report the key's bit
    /// length. A public-key context without key material gives 0, and hash and MAC contexts always
    /// give 0.
    /// </summary>
    protected internal override int  GetKeySize() 
    {
        int result;
        if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto)
            result = FSymCrypto.KeySize;
        else
        if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto && (FPKICrypto.KeyMaterial != null))
            result = FPKICrypto.KeyMaterial.Bits;
        else
        	result = 0;
        return result;
    }
    
    /// <summary>
    /// Init fixes key size, block size, digest size and mode, so each of their setters throws
    /// 88091. Padding is the only one of these that can still be changed.
    /// </summary>
    protected internal override void  SetKeySize( int Value) 
    {
        throw new EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
    }

    /// <summary>
    /// Only cipher contexts have a block size. Other kinds throw 88092 instead of returning 0 as
    /// GetKeySize does.
    /// </summary>
    protected internal override int  GetBlockSize() 
    {
        int result;
        if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto)
            result = FSymCrypto.BlockSize;
        else
        	throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        return result;
    }

    protected internal override void  SetBlockSize( int Value) 
    {
        throw new EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
    }

    /// <summary>
    /// Returns the digest size in bits, looked up from the hash object's algorithm.
    /// EstimateOutputSize turns the same figure into bytes.
    /// </summary>
    protected internal override int  GetDigestSize() 
    {
        int result;
        if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctHash)
            result = SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(FHashFunction.Algorithm);
        else
        	throw new EElBuiltInCryptoProviderError(88092, "Not a hash context");
        return result;
    }
    
    protected internal override void  SetDigestSize( int Value) 
    {
        throw new EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
    }

    /// <summary>
    /// Converts the engine's mode back to the provider's integer constant, the reverse of the
    /// conversion Init applied to its Mode argument.
    /// </summary>
    protected internal override int  GetMode() 
    {
        int result;
        if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto)
            result = __Global.ConvertSymmetricCipherMode(FSymCrypto.Mode);
        else
        	throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        return result;
    }
    
    protected internal override void  SetMode( int Value) 
    {
        throw new EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
    }

    /// <summary>
    /// The padding value is converted between the engine enumeration and the provider's integer.
    /// The padding-type property treats 1 as PKCS#5, 2 as ANSI X9.23 and 0 as no padding.
    /// </summary>
    protected internal override int  GetPadding() 
    {
        int result;
        if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto)
            result = __Global.ConvertSymmetricCipherPadding(FSymCrypto.Padding);
        else
        	throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        return result;
    }
    
    /// <summary>
    /// Unlike the other setters, padding can change after Init, but only on cipher contexts; other
    /// kinds throw 88092.
    /// </summary>
    protected internal override void  SetPadding( int Value) 
    {
        if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto)
            FSymCrypto.Padding = __Global.ConvertSymmetricCipherPadding(Value);
        else
        	throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
    }
    
    /// Create new session with specified algorithm, symmetric cipher mode of
    /// operation and custom key and parameters.
    /// 
    /// Parameters: Algorithm - Cryptographic algorithm
    /// <para>
    /// Mode - Cipher mode of operation (for symmetric cipher algorithms
    /// only).
    /// </para>
    /// <para>
    /// Key - Custom key material
    /// </para>
    /// <para>
    /// AParams - Parameters
    /// </para>
    public TElBuiltInCryptoContext( int Algorithm,  int Mode,  SBCryptoProv.TElCustomCryptoKey Key,  SBCryptoProv.TElCustomCryptoProvider Prov,  SBCryptoProv.TElCPParameters AParams)
    {

        // FProvider must be assigned before Init, which reads the provider's class and options
        // and, through CheckKeyLength, its key size limit.
        FProvider = Prov;
        Init( Algorithm, Mode, Key, AParams);
    }

    /// Create new session with specified ASN.1 DER-encoded identifier of
    /// algorithm, symmetric cipher mode of operation and custom key and
    /// parameters.
    /// 
    /// Parameters: AlgOID - DER-encoded identifier of the Cryptographic algorithm
    /// <para>
    /// Mode - Cipher mode of operation (for symmetric cipher algorithms
    /// only).
    /// </para>
    /// <para>
    /// Key - Custom key material
    /// </para>
    /// <para>
    /// AParams - Parameters
    /// </para>
    public TElBuiltInCryptoContext( byte[] AlgOID,  byte[] AlgParams,  int Mode,  SBCryptoProv.TElCustomCryptoKey Key,  SBCryptoProv.TElCustomCryptoProvider Prov,  SBCryptoProv.TElCPParameters AParams)
    {
        int tmpAlgorithm;

        FProvider = Prov;
        // The DER-encoded OID is mapped to the algorithm constant that Init works with.
        tmpAlgorithm = SBConstants.__Global.GetAlgorithmByOID( AlgOID, true);
        // 32767 is the result this constructor treats as unknown. It then raises 88081 with the
        // OID rendered as text, and Init never runs.
        if (tmpAlgorithm != 32767) 
        {
            Init( tmpAlgorithm, Mode, Key, AParams);
        }
        else
        	throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr( AlgOID));
    }
    
    /// <summary>
    /// Frees only the engine that FContextType names, passing it through a temporary because
    /// FreeAndNil takes an object and writing the nulled value back. base.Destroy runs last in
    /// every case, including for an undefined context.
    /// </summary>
    public  override void  Destroy() 
    {
        object obj;
        if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) 
        {
            obj = FSymCrypto;
            SBUtils.__Global.FreeAndNil(ref obj);
            FSymCrypto = (SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto)obj;
        }
        else
        if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto) 
        {
            obj = FPKICrypto;
            SBUtils.__Global.FreeAndNil(ref obj);
            FPKICrypto = (SBCryptoProvBuiltInPKI.TElBuiltInPublicKeyCrypto)obj;
        }
        else
        if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctHash) 
        {
            obj = FHashFunction;
            SBUtils.__Global.FreeAndNil(ref obj);
            FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)obj;
        }
        base.Destroy();
    }

    /// <summary>
    /// Gives an upper bound on the output size for InSize input bytes; the method used depends on
    /// the kind of context.
    /// </summary>
    public override long  EstimateOutputSize( long InSize) 
    {
        SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation operation;
        long result;

        if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) 
        {
            // Rounds InSize up to whole blocks. With 16-byte blocks, 20 bytes gives (19 / 16 + 1)
            // * 16 = 32, and 32 bytes gives (31 / 16 + 1) * 16 = 32. For InSize 0, C# integer
            // division truncates -1 / 16 to 0, so the estimate is one block, 16.
            result = (((((InSize - 1L)/FSymCrypto.BlockSize) + 1) * FSymCrypto.BlockSize));
            // Encrypting with padding 1 or 2 can add a whole block, so one more block is reserved;
            // the 20-byte input above then estimates 48. Decryption and unpadded encryption get no
            // extra block.
            if ((FOperation == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextOperation.ccoEncrypt) && ((Padding == 1) || (Padding == 2)))
                result = result + FSymCrypto.BlockSize;
        }
        else
        
        if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto) 
        {
            // The context operation is translated into the public-key engine's own operation
            // enumeration, and the engine then sizes the result itself. ccoUndefined, or any value
            // outside the six cases, throws 88074.
            switch (FOperation)
            {
                case SBCryptoProvBuiltIn.TSBBuiltInCryptoContextOperation.ccoEncrypt:
                    operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoEncrypt;
                    break;
                case SBCryptoProvBuiltIn.TSBBuiltInCryptoContextOperation.ccoDecrypt:
                    operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoDecrypt;
                    break;
                case SBCryptoProvBuiltIn.TSBBuiltInCryptoContextOperation.ccoSign:
                    operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoSign;
                    break;
                case SBCryptoProvBuiltIn.TSBBuiltInCryptoContextOperation.ccoVerify:
                    operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoVerify;
                    break;
                case SBCryptoProvBuiltIn.TSBBuiltInCryptoContextOperation.ccoSignDetached:
                    operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoSignDetached;
                    break;
                case SBCryptoProvBuiltIn.TSBBuiltInCryptoContextOperation.ccoVerifyDetached:
                    operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoVerifyDetached;
                    break;
                default:
                    throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
            }
            // The engine's estimate is returned unchanged.
            result = FPKICrypto.EstimateOutputSize(InSize, operation);
        }
        else
        if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctHash) 
            result = SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(FHashFunction.Algorithm) >> 3;
        else
        	throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
        return result;
    }
    
    /// <summary>
    /// Only hash and MAC contexts can be cloned; other kinds throw 88093. The provider supplies a
    /// fresh context for the same algorithm and key material. That context's new hash object is
    /// then replaced by FHashFunction.Clone(), so the clone starts from this context's hash object
    /// rather than a newly built one.
    /// </summary>
    public  override SBCryptoProv.TElCustomCryptoContext Clone(SBCryptoProv.TElCPParameters AParams = default(SBCryptoProv.TElCPParameters)) 
    {
        SBCryptoProv.TElCustomCryptoContext result;
        TElBuiltInCryptoContext newContext;
        object obj;

        if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctHash) 
        {
            result = FProvider.HashInit(FAlgorithm, FHashFunction.KeyMaterial);
            // If HashInit hands back a context of another class, its hash object cannot be
            // swapped, so 88074 is raised.
            if (result is TElBuiltInCryptoContext) 
            {
                newContext = result as TElBuiltInCryptoContext;
                obj = newContext.FHashFunction;
                // The hash object that HashInit built is released first, so that only the copy
                // stays owned by the new context.
                SBUtils.__Global.FreeAndNil(ref obj);
                newContext.FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)obj;
                newContext.FHashFunction = FHashFunction.Clone();
            }
            else
            	throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
        }
        else
        	throw new EElBuiltInCryptoProviderError(88093, "Cannot clone a context");
        return result;
    }

    /// <summary>
    /// Compares PropID with each known property OID in turn, and the first equal one decides the
    /// result. Hash and MAC contexts pass every request to the hash object. For other kinds, an
    /// unknown PropID returns Default, and a known one asked of the wrong context or mode throws.
    /// result starts as an empty array, which a few branches return unchanged.
    /// </summary>
    public override byte[] GetContextProp( byte[] PropID,  byte[] Default = null)
    {
        byte[] result;

        result = SBUtils.__Global.EmptyArray();
        // Hash and MAC contexts return here, so none of the cipher or public-key branches below
        // ever apply to them.
        if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctHash) 
        {
            result = FHashFunction.GetHashFunctionProp( PropID, Default);
            return result;
        }
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))) 
        {
            // Only a cipher engine that reports support for skipping keystream bytes answers; the
            // request is forwarded to it with an empty default.
            if ((FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) && FSymCrypto.SupportsContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES)))
                result = FSymCrypto.GetContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES), SBUtils.__Global.EmptyArray());
            else
            	throw new EElBuiltInCryptoProviderError(88092, "Not a RC4 context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN))) 
        {
            // The counter byte-order flag is kept on any cipher engine and is returned as a
            // boolean buffer.
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto)
                result = SBCryptoProvUtils.__Global.GetBufferFromBool(FSymCrypto.CTRLittleEndian);
            else
            	throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE))) 
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) 
            {
                // Maps the integer padding back to the scheme identifiers used by SetContextProp.
                // Any value other than 1 or 2 reads as an empty array, the same value
                // SetContextProp accepts to clear padding.
                if (Padding == 1)
                    result = SBBufferUtils.__Global.CloneArray(__Global.SB_ALGSCHEME_PKCS5);
                else
                if (Padding == 2)
                    result = SBBufferUtils.__Global.CloneArray(__Global.SB_ALGSCHEME_ANSIX923);
                else
                	result = SBUtils.__Global.EmptyArray();
            }
            else
            	throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))) 
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) 
            {
                // The nonce is available in CCM, GCM and OCB modes, or in any mode whose engine
                // reports support for it; other modes throw 88076. The nonce is handed out through
                // CloneArray.
                if (FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCCM || FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmGCM || FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmOCB || FSymCrypto.SupportsContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE)))
                    result = SBBufferUtils.__Global.CloneArray(FSymCrypto.Nonce);
                else
                	throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))) 
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) 
            {
                // Same mode rule as for the nonce; the tag size is encoded as an integer buffer.
                if (FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCCM || FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmGCM || FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmOCB || FSymCrypto.SupportsContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE)))
                    result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FSymCrypto.TagSize);
                else
                	throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA))) 
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) 
            {
                // The associated-data flag has no SupportsContextProp fallback, so only CCM, GCM
                // and OCB qualify.
                if (FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCCM || FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmGCM || FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmOCB)
                    result = SBCryptoProvUtils.__Global.GetBufferFromBool(FSymCrypto.AssociatedData);
                else
                	throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE))) 
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) 
            {
                // The CCM size properties exist only in CCM mode. The engine's sizes are cast to
                // int before being encoded.
                if (FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCCM)
                    result = SBCryptoProvUtils.__Global.GetBufferFromInteger((int)(FSymCrypto.AssociatedDataSize));
                else
                	throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE))) 
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) 
            {
                if (FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCCM)
                    result = SBCryptoProvUtils.__Global.GetBufferFromInteger((int)(FSymCrypto.PayloadSize));
                else
                	throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))) 
        {
            // The ChaCha20 counter is read from the engine only when it reports support; otherwise
            // 88092 is thrown.
            if ((FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) && FSymCrypto.SupportsContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER)))
                result = FSymCrypto.GetContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER), SBUtils.__Global.EmptyArray());
            else
            	throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))) 
        {
            // The AAD, tag and Poly1305-mode properties need engine support and the
            // cmAEADChaCha20Poly1305 mode. Without support the error is 88092, and with another
            // mode it is 88076.
            if ((FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) && FSymCrypto.SupportsContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD)))
            {
                if (FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
                    result = FSymCrypto.GetContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD), SBUtils.__Global.EmptyArray());
                else
                	throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))) 
        {
            if ((FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) && FSymCrypto.SupportsContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG)))
            {
                if (FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
                    result = FSymCrypto.GetContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG), SBUtils.__Global.EmptyArray());
                else
                	throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))) 
        {
            if ((FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) && FSymCrypto.SupportsContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE)))
            {
                if (FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
                    result = FSymCrypto.GetContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE), SBUtils.__Global.EmptyArray());
                else
                	throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))) 
        {
            // The algorithm prefix is an RSA-only flag, returned as a boolean buffer.
            if ((FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto) && (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto))
                result = SBCryptoProvUtils.__Global.GetBufferFromBool((FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).UseAlgorithmPrefix);
            else
            	throw new EElBuiltInCryptoProviderError(88092, "Not a RSA context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))) 
        {
            // Any public-key engine reports whether its input is already a hash.
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto)
                result = SBCryptoProvUtils.__Global.GetBufferFromBool(FPKICrypto.InputIsHash);
            else
            	throw new EElBuiltInCryptoProviderError(88092, "Not a public key operation context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))) 
        {
            // RSA, Elgamal and ECDSA engines report their hash algorithm as an OID, and an RSA
            // engine of type SSL3 reports the SSL3 OID instead. Other public-key engines, and
            // cipher contexts, get the initial empty array without error, because this branch
            // returns directly.
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto) 
            {
                if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto) 
                {
                    if ((FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType == SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3)
                        result = (byte[])(SBConstants.__Global.SB_OID_SSL3);
                    else
                        result = SBConstants.__Global.GetOIDByHashAlgorithm((FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HashAlgorithm);
                }
                else
                {
                    if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto)
                        result = SBConstants.__Global.GetOIDByHashAlgorithm((FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto).HashAlgorithm);
                    else
                    {
                        if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto)
                            result = SBConstants.__Global.GetOIDByHashAlgorithm((FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto).HashAlgorithm);
                    }
                }
            }

            return result;
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))) 
        {
            // RSA engines return their stored hash function OID, and other public-key engines
            // throw 88092. Cipher contexts fall through to the empty array.
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto) 
            {
                if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
                    result = SBBufferUtils.__Global.CloneArray((FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HashFuncOID);
                else
                	throw new EElBuiltInCryptoProviderError(88092, "Not a RSA context");
            }
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))) 
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto) 
            {
                if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto) 
                {
                    // OAEP and PSS types map to their scheme identifiers. Any other RSA type, SSL3
                    // included, reports PKCS#1.
                    if ((FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType == SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP)
                        result = (byte[])(__Global.SB_ALGSCHEME_OAEP);
                    else
                    if ((FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType == SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
                        result = (byte[])(__Global.SB_ALGSCHEME_PSS);
                    else
                    	result = (byte[])(__Global.SB_ALGSCHEME_PKCS1);
                }
                else
                	throw new EElBuiltInCryptoProviderError(88092, "Not a RSA context");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE))) 
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto) 
            {
                // Salt size and trailer field are integers held only by RSA engines. Non-RSA
                // public-key engines throw 88092, and other context kinds throw 88074.
                if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
                    result = SBCryptoProvUtils.__Global.GetBufferFromInteger((FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).SaltSize);
                else
                	throw new EElBuiltInCryptoProviderError(88092, "Not a RSA context");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD))) 
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto) 
            {
                if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
                    result = SBCryptoProvUtils.__Global.GetBufferFromInteger((FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).TrailerField);
                else
                	throw new EElBuiltInCryptoProviderError(88092, "Not a RSA context");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM))) 
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto) 
            {
                // The stored MGF algorithm constant is turned back into its OID.
                if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
                    result = SBConstants.__Global.GetOIDByAlgorithm((FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).MGFAlgorithm);
                else
                	throw new EElBuiltInCryptoProviderError(88092, "Not a RSA context");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))) 
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto) 
            {
                // The plain ECDSA flag exists only on ECDSA engines and is returned as a boolean
                // buffer.
                if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto)
                    result = SBCryptoProvUtils.__Global.GetBufferFromBool((FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto).PlainECDSA);
                else
                	throw new EElBuiltInCryptoProviderError(88092, "Not a ECDSA context");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM))) 
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto) 
            {
                // UKM, ephemeral key and CEK MAC come only from the GOST 34.10-2001 engine and
                // pass through CloneArray. Other engines throw 88092, and other context kinds
                // throw 88074.
                if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
                    result = SBBufferUtils.__Global.CloneArray((FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).UKM);
                else
                	throw new EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY))) 
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto) 
            {
                if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
                    result = SBBufferUtils.__Global.CloneArray((FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).EphemeralKey);
                else
                	throw new EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC))) 
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto) 
            {
                if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
                    result = SBBufferUtils.__Global.CloneArray((FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).CEKMAC);
                else
                	throw new EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
        }
        else
        
        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_KEYPROP_MLKEM_SHARED_SECRET))) 
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto) 
            {
                // The ML-KEM shared secret lives on the ML-KEM engine. Other public-key engines
                // throw 88073, and other context kinds throw 88092.
                if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInMLKEMPublicKeyCrypto)
                    result = SBBufferUtils.__Global.CloneArray((FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInMLKEMPublicKeyCrypto).SharedSecret);
                else
                	throw new EElBuiltInCryptoProviderError(88073, "Invalid algorithm");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88092, "Not a public key operation context");
        }
        else
        	result = Default;
        // result is Default, which is null unless the caller passes one, only when no known OID
        // matched.
        return result;
    }
    
    /// <summary>
    /// Uses the same OID-by-OID dispatch as GetContextProp. Hash and MAC contexts pass everything
    /// to the hash object. Other kinds throw when a known property does not fit the context or
    /// mode, and an OID that matches no branch is ignored. Init relies on that last rule when it
    /// replays every construction parameter here.
    /// </summary>
    public override void  SetContextProp( byte[] PropID,  byte[] Value)
    {
        bool tmpBool;

        // Hash and MAC contexts return here, so the branches below see only cipher and public-key
        // contexts.
        if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctHash)
        {
            FHashFunction.SetHashFunctionProp( PropID, Value);
            return;
        }

        if (SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES)))
        {
            // Skip-keystream bytes and the GOST 28147-89 parameter set, parameters and key-meshing
            // values are passed to the cipher engine as given, but only when it reports support
            // for that exact property.
            if ((FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) && FSymCrypto.SupportsContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES)))
                FSymCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES, Value);
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a RC4 context");

        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN)))
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto)
            {
                // The buffer is decoded as a boolean before it is stored on the engine; any cipher
                // context accepts it.
                tmpBool = SBCryptoProvUtils.__Global.GetBoolFromBuffer( Value, false);
                FSymCrypto.CTRLittleEndian = tmpBool;
            }
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET)))
        {
            if ((FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) && FSymCrypto.SupportsContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET)))
                FSymCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET, Value);
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a GOST 28147-89 context");

        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS)))
        {
            if ((FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) && FSymCrypto.SupportsContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS)))
                FSymCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS, Value);
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a GOST 28147-89 context");

        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING)))
        {
            if ((FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) && FSymCrypto.SupportsContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING)))
                FSymCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING, Value);
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a GOST 28147-89 context");

        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM)))
        {
            // UKM, ephemeral key and CEK MAC are accepted only when the public-key engine is the
            // GOST 34.10-2001 class; anything else throws 88092.
            if ((FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto) && (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto))
                (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).UKM = Value;
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");

        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY)))
        {
            if ((FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto) && (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto))
                (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).EphemeralKey = Value;
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");

        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC)))
        {
            if ((FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto) && (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto))
                (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).CEKMAC = Value;
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");

        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE)))
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto)
            {
                // Same mode rule as when reading: CCM, GCM, OCB or engine support. The stored
                // nonce is produced by CloneArray from Value.
                if (FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCCM || FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmGCM || FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmOCB || FSymCrypto.SupportsContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE)))
                    FSymCrypto.Nonce = SBBufferUtils.__Global.CloneArray(Value);
                else
                    throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");

            }
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE)))
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto)
            {
                // The tag size is decoded from Value as an integer, under the same mode rule as
                // the nonce.
                if (FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCCM || FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmGCM || FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmOCB || FSymCrypto.SupportsContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE)))
                    FSymCrypto.TagSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
                else
                    throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");

            }
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA)))
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto)
            {
                // The associated-data flag can be set only in CCM, GCM and OCB modes; there is no
                // support fallback.
                if (FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCCM || FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmGCM || FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmOCB)
                    FSymCrypto.AssociatedData = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
                else
                    throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");

            }
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE)))
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto)
            {
                // Both CCM sizes can be set only in CCM mode and are decoded from integer buffers.
                if (FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCCM)
                    FSymCrypto.AssociatedDataSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
                else
                    throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");

            }
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE)))
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto)
            {
                if (FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCCM)
                    FSymCrypto.PayloadSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
                else
                    throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");

            }
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }

        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE)))
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto)
            {
                // Value must equal the bytes of "pkcs#5", which gives padding 1, or "ansix923",
                // which gives padding 2. A null or empty value sets padding to 0. Any other value
                // throws 88082 quoting the value.
                if (SBBufferUtils.__Global.CompareContent(Value, SBUtils.__Global.BytesOfString("pkcs#5")))
                    Padding = 1;
                else
                if (SBBufferUtils.__Global.CompareContent(Value, SBUtils.__Global.BytesOfString("ansix923")))
                    Padding = 2;
                else
                if((Value == null ? 0 : Value.Length) == 0)
                    Padding = 0;
                else
                	throw new EElBuiltInCryptoProviderError(88082, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(Value));
            }
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");

        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER)))
        {
            // The ChaCha20 counter is forwarded only when the cipher engine reports support;
            // otherwise 88092 is thrown.
            if ((FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) && FSymCrypto.SupportsContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER)))
                FSymCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER, Value);
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");

        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD)))
        {
            // The AAD needs engine support and the cmAEADChaCha20Poly1305 mode; otherwise 88092 or
            // 88076 is thrown.
            if ((FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) && FSymCrypto.SupportsContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD)))
            {
                if (FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
                    FSymCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD, Value);
                else
                    throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");

            }
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG)))
        {
            // Unlike AAD and Poly1305 mode, the tag is forwarded whenever the engine reports
            // support, with no mode test.
            if ((FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) && FSymCrypto.SupportsContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG)))
                FSymCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG, Value);
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE)))
        {
            if ((FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctSymCrypto) && FSymCrypto.SupportsContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE)))
            {
                if (FSymCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
                    FSymCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE, Value);
                else
                    throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");

            }
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX)))
        {
            // Only RSA engines accept the algorithm prefix flag; it is decoded as a boolean.
            if ((FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto) && (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto))
            {
                tmpBool = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
                (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).UseAlgorithmPrefix = tmpBool;
            }
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a RSA context");
        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH)))
        {
            // Every public-key engine accepts the input-is-hash flag.
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto)
            {
                tmpBool = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
                FPKICrypto.InputIsHash = tmpBool;
            }
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a public key operation context");
        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM)))
        {
            // Non-public-key contexts and engines not listed below are left unchanged, without an
            // error.
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto)
            {
                if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
                {
                    // For RSA, the SSL3 OID switches the crypto type to SSL3. Any other OID sets
                    // the type to PKCS#1 and stores the matching hash algorithm, which replaces an
                    // OAEP or PSS scheme set earlier.
                    if (SBBufferUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_SSL3))
                        (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3;
                    else
                    {
                        (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
                        (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
                    }
                }
                else
                {
                    // Elgamal, ECDSA, GOST 94, GOST 2001 and ML-DSA engines only store the hash
                    // algorithm looked up from the OID; their crypto type is untouched.
                    if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto)
                        (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
                    else
                    {
                        if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto)
                            (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
                        else
                        {
                            if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto)
                                (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
                            else
                            {
                                if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
                                    (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
                                else
                                {
                                    if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInMLDSAPublicKeyCrypto)
                                        (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInMLDSAPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
                                }
                            }
                        }
                    }
                }
            }
        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID)))
        {
            // RSA and ML-DSA engines take the OID as given, and other public-key engines throw
            // 88092. Cipher contexts do nothing here.
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto)
            {
                if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
                    (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HashFuncOID = Value;
                else
                if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInMLDSAPublicKeyCrypto)
                    (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInMLDSAPublicKeyCrypto).HashFuncOID = Value;
                else
                	throw new EElBuiltInCryptoProviderError(88092, "Not a RSA context");
            }
        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME)))
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto)
            {
                if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
                {
                    // The scheme identifier selects the RSA crypto type, and unknown values throw
                    // 88082. A later hash algorithm setting would reset the type to PKCS#1, so the
                    // scheme must be set after it.
                    if (SBBufferUtils.__Global.CompareContent(Value, ((byte[])__Global.SB_ALGSCHEME_PKCS1)))
                        (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
                    else
                    if (SBBufferUtils.__Global.CompareContent(Value, ((byte[])__Global.SB_ALGSCHEME_OAEP)))
                        (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP;
                    else
                    if (SBBufferUtils.__Global.CompareContent(Value, ((byte[])__Global.SB_ALGSCHEME_PSS)))
                        (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS;
                    else
                    	throw new EElBuiltInCryptoProviderError(88082, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(Value));
                }
                else
                	throw new EElBuiltInCryptoProviderError(88074, "Not a RSA context");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE)))
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto)
            {
                // Salt size and trailer field are decoded as integers and accepted only by RSA
                // engines; other engines and context kinds throw 88074.
                if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
                    (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).SaltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
                else
                	throw new EElBuiltInCryptoProviderError(88074, "Not a RSA context");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD)))
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto)
            {
                if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
                    (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).TrailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
                else
                	throw new EElBuiltInCryptoProviderError(88074, "Not a RSA context");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM)))
        {
            if (FContextType == SBCryptoProvBuiltIn.TSBBuiltInCryptoContextType.cctPKICrypto)
            {
                // The MGF OID is turned into an algorithm constant before it is stored on the RSA
                // engine.
                if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
                    (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).MGFAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Value, false);
                else
                	throw new EElBuiltInCryptoProviderError(88074, "Not a RSA context");
            }
            else
            	throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA)))
        {
            // From here on, the branches test only the engine class, not FContextType. In a cipher
            // context FPKICrypto is never assigned, so the test fails and 88074 is raised.
            if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto)
                (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto).PlainECDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
            else
            	throw new EElBuiltInCryptoProviderError(88074, "Not a ECDSA context");
        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_EDDSA_HASHED_EDDSA)))
        {
            // The hashed EdDSA flag is decoded as a boolean and accepted only by the EdDSA engine.
            if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto)
                (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto).HashEdDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
            else
            	throw new EElBuiltInCryptoProviderError(88074, "Not a EdDSA context");
        }

        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_EDDSA_CONTEXT)))
        {
            // EdDSA context data is stored as Value, and only on the EdDSA engine.
            if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto)
                (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto).ContextData = Value;
            else
            	throw new EElBuiltInCryptoProviderError(88074, "Not a EdDSA context");
        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_MLDSA_HASH_MLDSA)))
        {
            // The hashed ML-DSA flag is decoded as a boolean and accepted only by the ML-DSA
            // engine.
            if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInMLDSAPublicKeyCrypto)
                (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInMLDSAPublicKeyCrypto).HashMLDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
            else
            	throw new EElBuiltInCryptoProviderError(88074, "Not a MLDSA context");
        }
        
        else if(SBBufferUtils.__Global.CompareContent(PropID, ((byte[])SBCryptoProv.__Global.SB_CTXPROP_MLDSA_CONTEXT)))
        {
            // ML-DSA context data is stored as Value, and only on the ML-DSA engine.
            if (FPKICrypto is SBCryptoProvBuiltInPKI.TElBuiltInMLDSAPublicKeyCrypto)
                (FPKICrypto as SBCryptoProvBuiltInPKI.TElBuiltInMLDSAPublicKeyCrypto).ContextData = Value;
            else
            	throw new EElBuiltInCryptoProviderError(88074, "Not a MLDSA context");
        }
        
    }
}
}
