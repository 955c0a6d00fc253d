/*
 * Adapts the built-in hash, MAC, symmetric cipher and public-key engines to the generic crypto
 * context interface. A context is built from an algorithm number or an OID. Init sorts that
 * algorithm into one of three kinds, creates the matching engine, records the kind in FOpType,
 * then feeds every supplied parameter through SetContextProp. After that, the size, mode, padding
 * and property calls branch on FOpType and forward to whichever engine is live. They raise
 * provider errors when a request does not fit the context kind or the engine class. Destroy frees
 * only the engine that FOpType names, and Clone accepts hash contexts only.
 */
using SBConstants;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInHash;
using SBCryptoProvBuiltInPKI;
using SBCryptoProvBuiltInSym;
using SBStrUtils;
using SBTypes;
using SBUtils;
using SBBufferUtils;
using SBCryptoProvUtils;

namespace SBCryptoProvBuiltInWrapper
{
    /// <summary>
    /// Each instance wraps one engine chosen in Init. FOpType tells which of FHashFunction,
    /// FSymmetricCrypto or FPublicKeyCrypto was filled. Every other method reads FOpType first, so
    /// the three engine fields are only meaningful together with it.
    /// </summary>
    internal sealed class TElBuiltInWrapperContext : TElCustomCryptoContext
    {
        /// <summary>
        /// Kind of engine in use: stSymCrypto, stPKI or stHash. Init resets it to the default first
        /// and sets it only once the engine exists. Destroy and the property dispatchers use it to
        /// pick the member to touch, so it must stay in step with the engine fields.
        /// </summary>
        protected internal TSBBuiltInOpType FOpType;
        /// <summary>
        /// Serves both plain hash contexts and MAC contexts. In both cases FOpType is stHash and
        /// FDirection is cdHash.
        /// </summary>
        protected internal TElBuiltInHashFunction FHashFunction;
        protected internal TElBuiltInSymmetricCrypto FSymmetricCrypto;
        /// <summary>
        /// Holds one of the concrete public-key classes created by the switch in Init. Property
        /// handlers test its runtime class with "is" to decide which settings apply.
        /// </summary>
        protected internal TElBuiltInPublicKeyCrypto FPublicKeyCrypto;
        protected internal byte [] FBuffer;
        /// <summary>
        /// Set at the end of Init, only after the engine was created without an exception.
        /// GetAlgorithm, GetAlgorithmClass and Clone rely on it.
        /// </summary>
        protected internal int FAlgorithm;
        /// <summary>
        /// Read by EstimateOutputSize to choose between encrypt/decrypt/sign/verify size rules.
        /// Init resets it to the default and sets cdHash for hash and MAC contexts.
        /// </summary>
        protected internal TSBBuiltInContextDirection FDirection;
        /// <summary>
        /// Rejects a key whose bit length exceeds the provider's MaxPublicKeySize option. A limit
        /// of zero or less disables the check, as does a null provider. For example, a limit of
        /// 4096 with an 8192-bit key throws, while a 2048-bit key passes.
        /// </summary>
        protected internal void CheckPublicKeySize(TElCustomCryptoKey key)
        {
            if (FProvider != null)
                if (FProvider.Options.MaxPublicKeySize > 0 && key.Bits > FProvider.Options.MaxPublicKeySize)
                    throw new EElBuiltInCryptoProviderError(88071, "Public key is too long");
        }
        protected internal override int GetAlgorithm()
        {
            return this.FAlgorithm;
        }
        /// <summary>
        /// Delegates classification of the stored algorithm number to the provider. This call needs
        /// FProvider to be set.
        /// </summary>
        protected internal override int GetAlgorithmClass()
        {
            return FProvider.GetAlgorithmClass(this.FAlgorithm);
        }
        /// <summary>
        /// Builds the engine for the algorithm by testing, in order, symmetric, public-key, hash
        /// and MAC algorithm sets. The first match wins, and an algorithm in none of them throws.
        /// It then records FAlgorithm and applies every parameter through SetContextProp. Both
        /// constructors call it after FProvider is assigned, because the branches read provider
        /// options.
        /// </summary>
        protected internal void Init(int algorithm, int mode, TElCustomCryptoKey key, TElCPParameters parameters)
        {
            // Clearing both fields first means a failed branch leaves FOpType at its default.
            // Destroy then frees no engine.
            this.FOpType = default(TSBBuiltInOpType);
            this.FDirection = default(TSBBuiltInContextDirection);
            TElBuiltInSymmetricCryptoFactory factory;
            int macAlgorithm;
            if (SBConstants.__Global.IsSymmetricKeyAlgorithm(algorithm))
            {
                // Symmetric ciphers come from a factory that only the built-in provider class can
                // create, so any other provider type is refused here.
                if (!(FProvider is TElBuiltInCryptoProvider))
                    throw new EElBuiltInCryptoProviderError(88075, "Invalid cryptographic provider");
                factory = (FProvider as TElBuiltInCryptoProvider).CreateSymmetricCryptoFactory() as TElBuiltInSymmetricCryptoFactory;
                try
                {
                    // -1 marks "no MAC algorithm requested". The loop stops at the first parameter
                    // whose OID matches the MAC-algorithm property, so later duplicates are
                    // ignored by this step.
                    macAlgorithm = -1;
                    if (parameters != null)
                    {
                        for (int idx = 0; idx < parameters.Count; idx++)
                        {
                            if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(idx), SBCryptoProv.__Global.SB_CTXPROP_MACALGORITHM))
                            {
                                // Reads the integer from the parameter buffer, passing 0 as the
                                // default for GetIntegerPropFromBuffer.
                                macAlgorithm = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(parameters[idx], 0);
                                break;
                            }
                        }
                    }
                    // With no MAC algorithm the two-argument factory overload is used. Otherwise
                    // the overload that also takes the MAC algorithm is used. Either way, the
                    // generic mode number is first translated to the built-in mode enumeration.
                    if (macAlgorithm == -1)
                        FSymmetricCrypto = factory.CreateInstance(algorithm, SBCryptoProvBuiltIn.__Global.SBModeToBuiltInMode(mode));
                    else
                        FSymmetricCrypto = factory.CreateInstance(algorithm, macAlgorithm, SBCryptoProvBuiltIn.__Global.SBModeToBuiltInMode(mode));
                    // FOpType is set before the key is assigned. If assigning KeyMaterial throws,
                    // Destroy still recognises the context as symmetric and frees the cipher that
                    // was already created.
                    this.FOpType = TSBBuiltInOpType.stSymCrypto;
                    FSymmetricCrypto.KeyMaterial = key;
                }
                finally
                {
                    // The factory is only needed to create the cipher. It is freed in the finally
                    // block whether creation succeeded or threw, while the created cipher stays in
                    // FSymmetricCrypto.
                    object obj = factory;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    factory = (TElBuiltInSymmetricCryptoFactory)obj;
                }
            }
            else if (SBConstants.__Global.IsPublicKeyAlgorithm(algorithm))
            {
                // The size limit is enforced before any engine object is allocated, so an
                // oversized key fails without leaving an engine behind.
                CheckPublicKeySize(key);
                // Each listed algorithm number selects one concrete public-key class. Any other
                // public-key number falls to the default branch and throws, with FOpType still at
                // its default.
                switch (algorithm)
                {
                    case 29697:
                        FPublicKeyCrypto = new TElBuiltInRSAPublicKeyCrypto();
                        break;
                    case 29698:
                        FPublicKeyCrypto = new TElBuiltInDSAPublicKeyCrypto();
                        break;
                    case 29699:
                        FPublicKeyCrypto = new TElBuiltInElgamalPublicKeyCrypto();
                        break;
                    case 29700:
                        FPublicKeyCrypto = new TElBuiltInGOST94PublicKeyCrypto();
                        break;
                    case 29702:
                        FPublicKeyCrypto = new TElBuiltInECDSAPublicKeyCrypto();
                        break;
                    case 29703:
                        FPublicKeyCrypto = new TElBuiltInDHPublicKeyCrypto();
                        break;
                    case 29705:
                        FPublicKeyCrypto = new TElBuiltInECDHPublicKeyCrypto();
                        break;
                    case 29706:
                        FPublicKeyCrypto = new TElBuiltInGOST2001PublicKeyCrypto();
                        break;
                    case 29707:
                        FPublicKeyCrypto = new TElBuiltInEdDSAPublicKeyCrypto();
                        break;
                    case 29708:
                        FPublicKeyCrypto = new TElBuiltInMLDSAPublicKeyCrypto();
                        break;
                    default:
                        throw new EElCryptoProviderError(88081, "Unsupported algorithm ({0})", algorithm);
                }
                // As in the symmetric branch, the kind is recorded before KeyMaterial is assigned,
                // so a failing key assignment still lets Destroy free the engine.
                this.FOpType = TSBBuiltInOpType.stPKI;
                FPublicKeyCrypto.KeyMaterial = key;
                // Only the RSA engine receives the provider's AutoVerifyCreatedSignatures and
                // HardwareCryptoUsePolicy options. The other public-key classes are created with
                // their own defaults.
                if (FPublicKeyCrypto is TElBuiltInRSAPublicKeyCrypto)
                {
                    (FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).AutoVerifyCreatedSignatures = ((FProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).AutoVerifyCreatedSignatures;
                    (FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).HardwareCryptoUsePolicy = ((FProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy;
                }
            }
            else if (SBConstants.__Global.IsHashAlgorithm(algorithm))
            {
                // A plain hash is created with the hardware policy from the provider options, with
                // no parameters and no key.
                FHashFunction = new TElBuiltInHashFunction(algorithm, ((FProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, null, null);
                this.FOpType = TSBBuiltInOpType.stHash;
                this.FDirection = TSBBuiltInContextDirection.cdHash;
            }
            else if (SBConstants.__Global.IsMACAlgorithm(algorithm))
            {
                // MAC algorithms need a TElBuiltInMACKey. Unlike the plain hash, the key and the
                // parameter list go straight to the hash function constructor.
                if (!(key is TElBuiltInMACKey))
                    throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                FHashFunction = new TElBuiltInHashFunction(algorithm, ((FProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, parameters, key);
                this.FOpType = TSBBuiltInOpType.stHash;
                this.FDirection = TSBBuiltInContextDirection.cdHash;
            }
            else
                throw new EElCryptoProviderError(88081, "Unsupported algorithm ({0})", algorithm);
            // Stored only after one of the branches succeeded. An unsupported algorithm throws
            // before this point and leaves FAlgorithm unchanged.
            this.FAlgorithm = algorithm;
            // Parameters are applied in list order, which matters. For example, setting the hash
            // algorithm on an RSA context resets its scheme to PKCS#1, so a scheme parameter must
            // come after it to take effect. The MAC-algorithm parameter read above is passed again
            // here. For hash and MAC contexts, every parameter goes to SetHashFunctionProp.
            if (parameters != null)
            {
                for (int idx = 0; idx < parameters.Count; idx++)
                    SetContextProp(parameters.get_OIDs(idx), parameters[idx]);
            }
        }
        /// <summary>
        /// Reports the cipher's key size for symmetric contexts and the key's bit length for
        /// public-key contexts that have a key. All other cases, hash contexts included, report 0.
        /// </summary>
        protected internal override int GetKeySize()
        {
            if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
                return FSymmetricCrypto.KeySize;
            else if (this.FOpType == TSBBuiltInOpType.stPKI && FPublicKeyCrypto.KeyMaterial != null)
                return FPublicKeyCrypto.KeyMaterial.Bits;
            else
                return 0;
        }
        /// <summary>
        /// Key size, block size, digest size and mode are fixed by Init. Their setters always
        /// throw, so changing them means creating a new context.
        /// </summary>
        protected internal override void SetKeySize(int value)
        {
            throw new EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
        }
        /// <summary>
        /// Block size exists only for symmetric contexts. Asking a hash or public-key context
        /// throws instead of returning a placeholder.
        /// </summary>
        protected internal override int GetBlockSize()
        {
            if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
                return FSymmetricCrypto.BlockSize;
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        protected internal override void SetBlockSize(int value)
        {
            throw new EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
        }
        /// <summary>
        /// Returns the digest length in bits, taken from the hash function's algorithm.
        /// EstimateOutputSize converts the same figure to bytes.
        /// </summary>
        protected internal override int GetDigestSize()
        {
            if (this.FOpType == TSBBuiltInOpType.stHash)
                return TElBuiltInHashFunction.GetDigestSizeBits(FHashFunction.Algorithm);
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a hash context");
        }
        protected internal override void SetDigestSize(int value)
        {
            throw new EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
        }
        /// <summary>
        /// The engine stores its own mode enumeration, so the value is mapped back to the generic
        /// mode number for callers.
        /// </summary>
        protected internal override int GetMode()
        {
            if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
                return SBCryptoProvBuiltIn.__Global.BuiltInModeToSBMode(FSymmetricCrypto.Mode);
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        protected internal override void SetMode(int value)
        {
            throw new EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
        }
        protected internal override int GetPadding()
        {
            if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
                return SBCryptoProvBuiltIn.__Global.BuiltInPaddingToSBPadding(FSymmetricCrypto.Padding);
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        /// <summary>
        /// Padding is the only writable property here. The generic padding number is translated to
        /// the engine's padding enumeration, and non-symmetric contexts refuse it.
        /// </summary>
        protected internal override void SetPadding(int value)
        {
            if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
                FSymmetricCrypto.Padding = SBCryptoProvBuiltIn.__Global.SBPaddingToBuiltInPadding(value);
            else
                throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
        }
        /// <summary>
        /// FProvider must be assigned before Init, because Init reads provider options and checks
        /// the provider's type.
        /// </summary>
        public TElBuiltInWrapperContext(int algorithm, int mode, TElCustomCryptoKey key, TElCustomCryptoProvider provider, TElCPParameters parameters)
        {
            FProvider = provider;
            Init(algorithm, mode, key, parameters);
        }
        /// <summary>
        /// Resolves the algorithm OID to an algorithm number before initialising. The algParams
        /// argument is not used by this constructor.
        /// </summary>
        public TElBuiltInWrapperContext(byte[] algOID, byte[] algParams, int mode, TElCustomCryptoKey key, TElCustomCryptoProvider provider, TElCPParameters parameters)
        {
            FProvider = provider;
            int algorithm = SBConstants.__Global.GetAlgorithmByOID(algOID, true);
            // Any result other than 32767 goes to Init. A 32767 result raises the
            // unsupported-algorithm error, quoting the OID in its text form.
            if (!(algorithm == 32767))
            {
                Init(algorithm, mode, key, parameters);
            }
            else
                throw new EElCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(algOID));
        }
        /// <summary>
        /// Frees only the engine matching FOpType, then lets the base class finish. A context whose
        /// Init failed before FOpType was set frees no engine here.
        /// </summary>
        public override void Destroy()
        {
            object obj;
            if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
            {
                obj = this.FSymmetricCrypto;
                SBUtils.__Global.FreeAndNil(ref obj);
                this.FSymmetricCrypto = (TElBuiltInSymmetricCrypto)obj;
            }
            else if (this.FOpType == TSBBuiltInOpType.stPKI)
            {
                obj = this.FPublicKeyCrypto;
                SBUtils.__Global.FreeAndNil(ref obj);
                this.FPublicKeyCrypto = (TElBuiltInPublicKeyCrypto)obj;
            }
            else if (this.FOpType == TSBBuiltInOpType.stHash)
            {
                obj = this.FHashFunction;
                SBUtils.__Global.FreeAndNil(ref obj);
                this.FHashFunction = (TElBuiltInHashFunction)obj;
            }
            base.Destroy();
        }
        /// <summary>
        /// Gives an upper bound for the output length, in bytes, that the next operation will
        /// produce. The rule depends on the context kind and, for ciphers and public-key engines,
        /// on FDirection.
        /// </summary>
        public override long EstimateOutputSize(long inSize)
        {
            long result;
            if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
            {
                // Rounds inSize up to a whole number of blocks. With a 16-byte block, 20 gives
                // (19/16+1)*16 = 32, and 32 gives (31/16+1)*16 = 32. Because integer division
                // truncates toward zero, 0 gives (-1/16+1)*16 = 16.
                result = ((inSize - 1L) / FSymmetricCrypto.BlockSize + 1L) * FSymmetricCrypto.BlockSize;
                // When encrypting with padding 1 or 2, one extra block is allowed, since a full
                // final block still gets a padding block. For example, 32 bytes with a 16-byte
                // block is estimated at 48.
                if (this.FDirection == TSBBuiltInContextDirection.cdForth && (this.Padding == 1 || this.Padding == 2))
                    result = result + FSymmetricCrypto.BlockSize;
            }
            else if (this.FOpType == TSBBuiltInOpType.stPKI)
            {
                TSBBuiltInPublicKeyOperation operation;
                // The context direction is mapped to the engine's operation enumeration, so the
                // engine can apply its own size rule. Hash or default directions throw here.
                switch (this.FDirection)
                {
                    case TSBBuiltInContextDirection.cdForth:
                        operation = TSBBuiltInPublicKeyOperation.pkoEncrypt;
                        break;
                    case TSBBuiltInContextDirection.cdBack:
                        operation = TSBBuiltInPublicKeyOperation.pkoDecrypt;
                        break;
                    case TSBBuiltInContextDirection.cdSign:
                        operation = TSBBuiltInPublicKeyOperation.pkoSign;
                        break;
                    case TSBBuiltInContextDirection.cdVerify:
                        operation = TSBBuiltInPublicKeyOperation.pkoVerify;
                        break;
                    case TSBBuiltInContextDirection.cdSignDetached:
                        operation = TSBBuiltInPublicKeyOperation.pkoSignDetached;
                        break;
                    case TSBBuiltInContextDirection.cdVerifyDetached:
                        operation = TSBBuiltInPublicKeyOperation.pkoVerifyDetached;
                        break;
                    default:
                        throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
                }
                result = FPublicKeyCrypto.EstimateOutputSize(inSize, operation);
            }
            else if (this.FOpType == TSBBuiltInOpType.stHash)
                result = TElBuiltInHashFunction.GetDigestSizeBits(FHashFunction.Algorithm) >> 3;
            else
                throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
            return result;
        }
        /// <summary>
        /// Only hash and MAC contexts can be cloned, so a partly fed digest can be forked.
        /// Symmetric and public-key contexts throw.
        /// </summary>
        public override TElCustomCryptoContext Clone(TElCPParameters parameters = null)
        {
            TElCustomCryptoContext result;
            if (this.FOpType == TSBBuiltInOpType.stHash)
            {
                // Asks the provider for a fresh context with the same algorithm and the same MAC
                // key. The clone then goes through the normal provider setup.
                result = FProvider.HashInit(this.FAlgorithm, FHashFunction.KeyMaterial, null, default(TSBProgressFunc), null);
                if (result is TElBuiltInWrapperContext)
                {
                    TElBuiltInWrapperContext context = (result as TElBuiltInWrapperContext);
                    // The fresh context's new hash function is freed and replaced by a copy of
                    // this one. The clone therefore carries over all data already hashed, not just
                    // the algorithm.
                    object obj = context.FHashFunction;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    context.FHashFunction = (TElBuiltInHashFunction)obj;
                    context.FHashFunction = FHashFunction.Clone();
                }
                else
                    throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
            }
            else
                throw new EElBuiltInCryptoProviderError(88093, "Cannot clone a context");
            return result;
        }
        /// <summary>
        /// Returns a property value chosen by comparing propID with known property OIDs. Hash and
        /// MAC contexts hand every request to the hash function. Unknown IDs return defaultValue. A
        /// known ID that does not fit the context kind or engine class throws, with a few
        /// exceptions noted below.
        /// </summary>
        public override byte[] GetContextProp(byte[] propID, byte[] defaultValue = null)
        {
            // Starting from an empty array means that a recognised property whose branch assigns
            // nothing returns empty rather than defaultValue.
            byte[] c = SBUtils.__Global.EmptyArray();
            // For hash and MAC contexts, every property ID, known or not, is answered by the hash
            // function, together with the caller's default.
            if (this.FOpType == TSBBuiltInOpType.stHash)
            {
                c = FHashFunction.GetHashFunctionProp(propID, defaultValue);
                return c;
            }
            if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))
            {
                // Keystream skipping is handed to the cipher only when the cipher says it supports
                // the property. Otherwise the property is refused.
                if (this.FOpType == TSBBuiltInOpType.stSymCrypto && FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))
                    c = FSymmetricCrypto.GetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES, SBUtils.__Global.EmptyArray());
                else
                    throw new EElBuiltInCryptoProviderError(88092, "Not a RC4 context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN))
            {
                if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
                    c = SBCryptoProvUtils.__Global.GetBufferFromBool(FSymmetricCrypto.CTRLittleEndian);
                else
                    throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE))
            {
                // Padding 1 is reported as the PKCS#5 name and padding 2 as the ANSI X9.23 name,
                // each as a fresh copy. Any other padding value gives an empty array.
                if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
                    if (this.Padding == 1)
                        c = SBBufferUtils.__Global.CloneArray(SBCryptoProvBuiltIn.__Global.SB_PADDING_PKCS5);
                    else if (this.Padding == 2)
                        c = SBBufferUtils.__Global.CloneArray(SBCryptoProvBuiltIn.__Global.SB_PADDING_ANSIX923);
                    else
                        c = SBUtils.__Global.EmptyArray();
                else
                    throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
            {
                // The nonce is readable when the mode is CCM, GCM or OCB, or when the cipher
                // reports support for the nonce property in some other mode. Only a cipher meeting
                // neither test is refused.
                if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
                    if (!(FSymmetricCrypto.Mode != TSBBuiltInCipherMode.cmCCM && FSymmetricCrypto.Mode != TSBBuiltInCipherMode.cmGCM && FSymmetricCrypto.Mode != TSBBuiltInCipherMode.cmOCB) || FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
                        c = SBBufferUtils.__Global.CloneArray(FSymmetricCrypto.Nonce);
                    else
                        throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
                else
                    throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
            {
                if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
                    if (!(FSymmetricCrypto.Mode != TSBBuiltInCipherMode.cmCCM && FSymmetricCrypto.Mode != TSBBuiltInCipherMode.cmGCM && FSymmetricCrypto.Mode != TSBBuiltInCipherMode.cmOCB) || FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
                        c = SBCryptoProvUtils.__Global.GetBufferFromInteger(FSymmetricCrypto.TagSize);
                    else
                        throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
                else
                    throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA))
            {
                // Unlike the nonce and tag size, the associated-data flag is tied strictly to the
                // CCM, GCM and OCB modes, with no fallback to the cipher's supported-property
                // check.
                if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
                    if (FSymmetricCrypto.Mode == TSBBuiltInCipherMode.cmCCM || FSymmetricCrypto.Mode == TSBBuiltInCipherMode.cmGCM || FSymmetricCrypto.Mode == TSBBuiltInCipherMode.cmOCB)
                        c = SBCryptoProvUtils.__Global.GetBufferFromBool(FSymmetricCrypto.AssociatedData);
                    else
                        throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
                else
                    throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE))
            {
                // CCM needs the associated-data and payload lengths in advance, so these two
                // properties exist only in CCM mode. The stored sizes are cast to int for the
                // buffer.
                if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
                    if (FSymmetricCrypto.Mode == TSBBuiltInCipherMode.cmCCM)
                        c = SBCryptoProvUtils.__Global.GetBufferFromInteger((int)FSymmetricCrypto.AssociatedDataSize);
                    else
                        throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
                else
                    throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE))
            {
                if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
                    if (FSymmetricCrypto.Mode == TSBBuiltInCipherMode.cmCCM)
                        c = SBCryptoProvUtils.__Global.GetBufferFromInteger((int)FSymmetricCrypto.PayloadSize);
                    else
                        throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
                else
                    throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))
            {
                if (this.FOpType == TSBBuiltInOpType.stSymCrypto && FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))
                    c = FSymmetricCrypto.GetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER, SBUtils.__Global.EmptyArray());
                else
                    throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
            {
                // The ChaCha20-Poly1305 properties need both the cipher's support and the
                // ChaCha20Poly1305 mode. Support alone in another mode gives the mode-of-operation
                // error.
                if (this.FOpType == TSBBuiltInOpType.stSymCrypto && FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
                    if (FSymmetricCrypto.Mode == TSBBuiltInCipherMode.cmChaCha20Poly1305)
                        c = FSymmetricCrypto.GetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD, SBUtils.__Global.EmptyArray());
                    else
                        throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
                else
                    throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
            {
                if (this.FOpType == TSBBuiltInOpType.stSymCrypto && FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
                    if (FSymmetricCrypto.Mode == TSBBuiltInCipherMode.cmChaCha20Poly1305)
                        c = FSymmetricCrypto.GetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG, SBUtils.__Global.EmptyArray());
                    else
                        throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
                else
                    throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
            {
                if (this.FOpType == TSBBuiltInOpType.stSymCrypto && FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
                    if (FSymmetricCrypto.Mode == TSBBuiltInCipherMode.cmChaCha20Poly1305)
                        c = FSymmetricCrypto.GetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE, SBUtils.__Global.EmptyArray());
                    else
                        throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
                else
                    throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
            {
                // The algorithm-prefix flag exists only on the RSA engine, so it needs a
                // public-key context holding an RSA engine.
                if (this.FOpType == TSBBuiltInOpType.stPKI && FPublicKeyCrypto is TElBuiltInRSAPublicKeyCrypto)
                    c = SBCryptoProvUtils.__Global.GetBufferFromBool((FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).UseAlgorithmPrefix);
                else
                    throw new EElBuiltInCryptoProviderError(88092, "Not a RSA context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
            {
                if (this.FOpType == TSBBuiltInOpType.stPKI)
                    c = SBCryptoProvUtils.__Global.GetBufferFromBool(FPublicKeyCrypto.InputIsHash);
                else
                    throw new EElBuiltInCryptoProviderError(88092, "Not a public key operation context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
            {
                // RSA in SSL3 mode reports the SSL3 OID. Otherwise the hash algorithm number is
                // turned back into its OID for RSA, Elgamal and ECDSA. Other public-key classes
                // and non-public-key contexts fall through and return the empty array.
                if (this.FOpType == TSBBuiltInOpType.stPKI)
                    if (FPublicKeyCrypto is TElBuiltInRSAPublicKeyCrypto)
                        if ((FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).CryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3)
                            c = (byte[])SBConstants.__Global.SB_OID_SSL3;
                        else
                            c = SBConstants.__Global.GetOIDByHashAlgorithm((FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).HashAlgorithm);
                    else if (FPublicKeyCrypto is TElBuiltInElgamalPublicKeyCrypto)
                        c = SBConstants.__Global.GetOIDByHashAlgorithm((FPublicKeyCrypto as TElBuiltInElgamalPublicKeyCrypto).HashAlgorithm);
                    else if (FPublicKeyCrypto is TElBuiltInECDSAPublicKeyCrypto)
                        c = SBConstants.__Global.GetOIDByHashAlgorithm((FPublicKeyCrypto as TElBuiltInECDSAPublicKeyCrypto).HashAlgorithm);
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
            {
                // For a non-public-key context this branch assigns nothing, so the result is the
                // empty array rather than an error.
                if (this.FOpType == TSBBuiltInOpType.stPKI)
                    if (FPublicKeyCrypto is TElBuiltInRSAPublicKeyCrypto)
                        c = SBBufferUtils.__Global.CloneArray((FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).HashFuncOID);
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a RSA context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
            {
                // Maps the RSA crypto type to a scheme identifier. OAEP and PSS have their own
                // identifiers, and every other type, SSL3 included, is reported as PKCS#1 v1.5.
                if (this.FOpType == TSBBuiltInOpType.stPKI)
                    if (FPublicKeyCrypto is TElBuiltInRSAPublicKeyCrypto)
                        if ((FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).CryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP)
                            c = (byte[])SBCryptoProvBuiltIn.__Global.SB_SCHEME_OAEP;
                        else if ((FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).CryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
                            c = (byte[])SBCryptoProvBuiltIn.__Global.SB_SCHEME_PSS;
                        else
                            c = (byte[])SBCryptoProvBuiltIn.__Global.SB_SCHEME_PKCS15;
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a RSA context");
                else
                    throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE))
            {
                // Salt size and trailer field are RSA-only numeric settings, returned as integer
                // buffers.
                if (this.FOpType == TSBBuiltInOpType.stPKI)
                    if (FPublicKeyCrypto is TElBuiltInRSAPublicKeyCrypto)
                        c = SBCryptoProvUtils.__Global.GetBufferFromInteger((FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).SaltSize);
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a RSA context");
                else
                    throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD))
            {
                if (this.FOpType == TSBBuiltInOpType.stPKI)
                    if (FPublicKeyCrypto is TElBuiltInRSAPublicKeyCrypto)
                        c = SBCryptoProvUtils.__Global.GetBufferFromInteger((FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).TrailerField);
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a RSA context");
                else
                    throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM))
            {
                if (this.FOpType == TSBBuiltInOpType.stPKI)
                    if (FPublicKeyCrypto is TElBuiltInRSAPublicKeyCrypto)
                        c = SBConstants.__Global.GetOIDByAlgorithm((FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).MGFAlgorithm);
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a RSA context");
                else
                    throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))
            {
                // The plain-ECDSA flag is reported only for ECDSA engines.
                if (this.FOpType == TSBBuiltInOpType.stPKI)
                    if (FPublicKeyCrypto is TElBuiltInECDSAPublicKeyCrypto)
                        c = SBCryptoProvUtils.__Global.GetBufferFromBool((FPublicKeyCrypto as TElBuiltInECDSAPublicKeyCrypto).PlainECDSA);
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a ECDSA context");
                else
                    throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM))
            {
                // The three GOST 34.10-2001 values are returned as copies made by CloneArray, so
                // changing the returned buffer does not reach the engine through this path.
                if (this.FOpType == TSBBuiltInOpType.stPKI)
                    if (FPublicKeyCrypto is TElBuiltInGOST2001PublicKeyCrypto)
                        c = SBBufferUtils.__Global.CloneArray((FPublicKeyCrypto as TElBuiltInGOST2001PublicKeyCrypto).UKM);
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
                else
                    throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY))
            {
                if (this.FOpType == TSBBuiltInOpType.stPKI)
                    if (FPublicKeyCrypto is TElBuiltInGOST2001PublicKeyCrypto)
                        c = SBBufferUtils.__Global.CloneArray((FPublicKeyCrypto as TElBuiltInGOST2001PublicKeyCrypto).EphemeralKey);
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
                else
                    throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC))
            {
                if (this.FOpType == TSBBuiltInOpType.stPKI)
                    if (FPublicKeyCrypto is TElBuiltInGOST2001PublicKeyCrypto)
                        c = SBBufferUtils.__Global.CloneArray((FPublicKeyCrypto as TElBuiltInGOST2001PublicKeyCrypto).CEKMAC);
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
                else
                    throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
            }
            else
                c = defaultValue;
            // Holds whichever branch result applied, the empty array, or defaultValue for an ID
            // that matched no branch.
            return c;
        }
        /// <summary>
        /// Applies a property by OID to the live engine. Init also calls it for each constructor
        /// parameter. Hash and MAC contexts pass everything to the hash function. In the other
        /// contexts, a recognised ID that does not fit the engine throws, and an ID matching no
        /// branch is silently ignored.
        /// </summary>
        public override void SetContextProp(byte[] propID, byte[] value)
        {
            // For hash and MAC contexts, the return skips all the checks below, so the hash
            // function alone decides what is accepted.
            if (this.FOpType == TSBBuiltInOpType.stHash)
            {
                FHashFunction.SetHashFunctionProp(propID, value);
                return;
            }
            if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))
            {
                if (this.FOpType == TSBBuiltInOpType.stSymCrypto && FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))
                    FSymmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES, value);
                else
                    throw new EElBuiltInCryptoProviderError(88092, "Not a RC4 context");
            }
            else
            {
                // Shared by the boolean properties. Each branch decodes the buffer with
                // GetBoolFromBuffer and a default of false.
                bool boolValue;
                if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN))
                {
                    if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
                    {
                        boolValue = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
                        FSymmetricCrypto.CTRLittleEndian = boolValue;
                    }
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET))
                {
                    // GOST 28147-89 settings are forwarded unchanged to ciphers that report
                    // support for them. Other ciphers and non-symmetric contexts get the GOST
                    // error.
                    if (this.FOpType == TSBBuiltInOpType.stSymCrypto && FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET))
                        FSymmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET, value);
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a GOST 28147-89 context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS))
                {
                    if (this.FOpType == TSBBuiltInOpType.stSymCrypto && FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS))
                        FSymmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS, value);
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a GOST 28147-89 context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING))
                {
                    if (this.FOpType == TSBBuiltInOpType.stSymCrypto && FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING))
                        FSymmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING, value);
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a GOST 28147-89 context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM))
                {
                    // The GOST 34.10 values are assigned as given, whereas the nonce branch below
                    // stores a copy made by CloneArray.
                    if (this.FOpType == TSBBuiltInOpType.stPKI && FPublicKeyCrypto is TElBuiltInGOST2001PublicKeyCrypto)
                        (FPublicKeyCrypto as TElBuiltInGOST2001PublicKeyCrypto).UKM = value;
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY))
                {
                    if (this.FOpType == TSBBuiltInOpType.stPKI && FPublicKeyCrypto is TElBuiltInGOST2001PublicKeyCrypto)
                        (FPublicKeyCrypto as TElBuiltInGOST2001PublicKeyCrypto).EphemeralKey = value;
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC))
                {
                    if (this.FOpType == TSBBuiltInOpType.stPKI && FPublicKeyCrypto is TElBuiltInGOST2001PublicKeyCrypto)
                        (FPublicKeyCrypto as TElBuiltInGOST2001PublicKeyCrypto).CEKMAC = value;
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
                {
                    // The same mode-or-support rule as in GetContextProp applies. The nonce is
                    // stored as a copy, so the caller's buffer can be reused afterwards.
                    if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
                        if (!(FSymmetricCrypto.Mode != TSBBuiltInCipherMode.cmCCM && FSymmetricCrypto.Mode != TSBBuiltInCipherMode.cmGCM && FSymmetricCrypto.Mode != TSBBuiltInCipherMode.cmOCB) || FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
                            FSymmetricCrypto.Nonce = SBBufferUtils.__Global.CloneArray(value);
                        else
                            throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
                {
                    // The tag size is read as an integer with 0 as the default passed to
                    // GetIntegerPropFromBuffer, and then assigned to the cipher.
                    if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
                        if (!(FSymmetricCrypto.Mode != TSBBuiltInCipherMode.cmCCM && FSymmetricCrypto.Mode != TSBBuiltInCipherMode.cmGCM && FSymmetricCrypto.Mode != TSBBuiltInCipherMode.cmOCB) || FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
                            FSymmetricCrypto.TagSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
                        else
                            throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA))
                {
                    // The associated-data flag is accepted only in CCM, GCM or OCB mode, matching
                    // the getter's strict rule.
                    if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
                        if (FSymmetricCrypto.Mode == TSBBuiltInCipherMode.cmCCM || FSymmetricCrypto.Mode == TSBBuiltInCipherMode.cmGCM || FSymmetricCrypto.Mode == TSBBuiltInCipherMode.cmOCB)
                            FSymmetricCrypto.AssociatedData = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
                        else
                            throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE))
                {
                    // The CCM lengths are accepted only in CCM mode. Each is decoded with 0 as the
                    // default.
                    if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
                        if (FSymmetricCrypto.Mode == TSBBuiltInCipherMode.cmCCM)
                            FSymmetricCrypto.AssociatedDataSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
                        else
                            throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE))
                {
                    if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
                        if (FSymmetricCrypto.Mode == TSBBuiltInCipherMode.cmCCM)
                            FSymmetricCrypto.PayloadSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
                        else
                            throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE))
                {
                    // The value is compared byte for byte with the ASCII strings "pkcs#5" and
                    // "ansix923", which select padding 1 and 2. These are the same numbers that
                    // GetContextProp and EstimateOutputSize interpret.
                    if (this.FOpType == TSBBuiltInOpType.stSymCrypto)
                        if (SBBufferUtils.__Global.CompareContent(value, SBUtils.__Global.BytesOfString("pkcs#5")))
                            this.Padding = 1;
                        else if (SBBufferUtils.__Global.CompareContent(value, SBUtils.__Global.BytesOfString("ansix923")))
                            this.Padding = 2;
                        else
                        {
                            // A null or empty value turns padding off (0). Any other unrecognised
                            // value throws and shows the bytes in the message.
                            int len = value != null ? value.Length : 0;
                            if (len == 0)
                                this.Padding = 0;
                            else
                                throw new EElBuiltInCryptoProviderError(88082, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(value));
                        }
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))
                {
                    if (this.FOpType == TSBBuiltInOpType.stSymCrypto && FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))
                        FSymmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER, value);
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
                {
                    if (this.FOpType == TSBBuiltInOpType.stSymCrypto && FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
                        if (FSymmetricCrypto.Mode == TSBBuiltInCipherMode.cmChaCha20Poly1305)
                            FSymmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD, value);
                        else
                            throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
                {
                    // Unlike the AAD and Poly1305-mode branches, setting the tag checks only the
                    // cipher's support, not the ChaCha20Poly1305 mode.
                    if (this.FOpType == TSBBuiltInOpType.stSymCrypto && FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
                        FSymmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG, value);
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
                {
                    if (this.FOpType == TSBBuiltInOpType.stSymCrypto && FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
                        if (FSymmetricCrypto.Mode == TSBBuiltInCipherMode.cmChaCha20Poly1305)
                            FSymmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE, value);
                        else
                            throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
                {
                    if (this.FOpType == TSBBuiltInOpType.stPKI && FPublicKeyCrypto is TElBuiltInRSAPublicKeyCrypto)
                    {
                        boolValue = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
                        (FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).UseAlgorithmPrefix = boolValue;
                    }
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a RSA context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
                {
                    if (this.FOpType == TSBBuiltInOpType.stPKI)
                    {
                        boolValue = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
                        FPublicKeyCrypto.InputIsHash = boolValue;
                    }
                    else
                        throw new EElBuiltInCryptoProviderError(88092, "Not a public key operation context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
                {
                    // For RSA, the SSL3 OID switches to SSL3 mode. Any other OID sets PKCS#1 mode
                    // and the matching hash algorithm, which also resets an OAEP or PSS scheme
                    // chosen earlier. The other listed classes only take the hash algorithm. Any
                    // other class, or a non-public-key context, ignores the value.
                    if (this.FOpType == TSBBuiltInOpType.stPKI)
                        if (FPublicKeyCrypto is TElBuiltInRSAPublicKeyCrypto)
                            if (SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_SSL3))
                                (FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).CryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3;
                            else
                            {
                                (FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).CryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
                                (FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
                            }
                        else if (FPublicKeyCrypto is TElBuiltInElgamalPublicKeyCrypto)
                            (FPublicKeyCrypto as TElBuiltInElgamalPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
                        else if (FPublicKeyCrypto is TElBuiltInECDSAPublicKeyCrypto)
                            (FPublicKeyCrypto as TElBuiltInECDSAPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
                        else if (FPublicKeyCrypto is TElBuiltInGOST94PublicKeyCrypto)
                            (FPublicKeyCrypto as TElBuiltInGOST94PublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
                        else if (FPublicKeyCrypto is TElBuiltInGOST2001PublicKeyCrypto)
                            (FPublicKeyCrypto as TElBuiltInGOST2001PublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
                        else if (FPublicKeyCrypto is TElBuiltInMLDSAPublicKeyCrypto)
                            (FPublicKeyCrypto as TElBuiltInMLDSAPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
                {
                    // The hash-function OID is accepted by RSA and ML-DSA engines. Other
                    // public-key classes throw, and non-public-key contexts ignore it.
                    if (this.FOpType == TSBBuiltInOpType.stPKI)
                        if (FPublicKeyCrypto is TElBuiltInRSAPublicKeyCrypto)
                            (FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).HashFuncOID = value;
                        else if (FPublicKeyCrypto is TElBuiltInMLDSAPublicKeyCrypto)
                            (FPublicKeyCrypto as TElBuiltInMLDSAPublicKeyCrypto).HashFuncOID = value;
                        else
                            throw new EElBuiltInCryptoProviderError(88092, "Not a RSA context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
                {
                    // Scheme identifiers select the RSA crypto type: PKCS#1 v1.5, OAEP or PSS.
                    // Anything else throws with the value shown. Because the hash algorithm setter
                    // resets the type, apply this after it.
                    if (this.FOpType == TSBBuiltInOpType.stPKI)
                        if (FPublicKeyCrypto is TElBuiltInRSAPublicKeyCrypto)
                            if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltIn.__Global.SB_SCHEME_PKCS15))
                                (FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).CryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
                            else if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltIn.__Global.SB_SCHEME_OAEP))
                                (FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).CryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP;
                            else if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltIn.__Global.SB_SCHEME_PSS))
                                (FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).CryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS;
                            else
                                throw new EElBuiltInCryptoProviderError(88082, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(value));
                        else
                            throw new EElBuiltInCryptoProviderError(88074, "Not a RSA context");
                    else
                        throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE))
                {
                    // Salt size and trailer field are decoded as integers with a default of 0 and
                    // assigned to the RSA engine.
                    if (this.FOpType == TSBBuiltInOpType.stPKI)
                        if (FPublicKeyCrypto is TElBuiltInRSAPublicKeyCrypto)
                            (FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).SaltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
                        else
                            throw new EElBuiltInCryptoProviderError(88074, "Not a RSA context");
                    else
                        throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD))
                {
                    if (this.FOpType == TSBBuiltInOpType.stPKI)
                        if (FPublicKeyCrypto is TElBuiltInRSAPublicKeyCrypto)
                            (FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).TrailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
                        else
                            throw new EElBuiltInCryptoProviderError(88074, "Not a RSA context");
                    else
                        throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM))
                {
                    // The MGF OID is resolved with GetAlgorithmByOID, passing false this time, and
                    // the resulting number is stored on the RSA engine.
                    if (this.FOpType == TSBBuiltInOpType.stPKI)
                        if (FPublicKeyCrypto is TElBuiltInRSAPublicKeyCrypto)
                            (FPublicKeyCrypto as TElBuiltInRSAPublicKeyCrypto).MGFAlgorithm = SBConstants.__Global.GetAlgorithmByOID(value, false);
                        else
                            throw new EElBuiltInCryptoProviderError(88074, "Not a RSA context");
                    else
                        throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))
                {
                    // This branch and the EdDSA and ML-DSA branches below test only the engine's
                    // class, not FOpType. In a symmetric context FPublicKeyCrypto is unset, so the
                    // "is" test fails and the error is raised.
                    if (FPublicKeyCrypto is TElBuiltInECDSAPublicKeyCrypto)
                        (FPublicKeyCrypto as TElBuiltInECDSAPublicKeyCrypto).PlainECDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
                    else
                        throw new EElBuiltInCryptoProviderError(88074, "Not a ECDSA context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_EDDSA_HASHED_EDDSA))
                {
                    if (FPublicKeyCrypto is TElBuiltInEdDSAPublicKeyCrypto)
                        (FPublicKeyCrypto as TElBuiltInEdDSAPublicKeyCrypto).HashEdDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
                    else
                        throw new EElBuiltInCryptoProviderError(88074, "Not a EdDSA context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_EDDSA_CONTEXT))
                {
                    // The EdDSA and ML-DSA context data are assigned as given, without a copy made
                    // here.
                    if (FPublicKeyCrypto is TElBuiltInEdDSAPublicKeyCrypto)
                        (FPublicKeyCrypto as TElBuiltInEdDSAPublicKeyCrypto).ContextData = value;
                    else
                        throw new EElBuiltInCryptoProviderError(88074, "Not a EdDSA context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_MLDSA_HASH_MLDSA))
                {
                    // The hash-ML-DSA flag is decoded from the buffer with false as the default,
                    // matching the other boolean properties.
                    if (FPublicKeyCrypto is TElBuiltInMLDSAPublicKeyCrypto)
                        (FPublicKeyCrypto as TElBuiltInMLDSAPublicKeyCrypto).HashMLDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
                    else
                        throw new EElBuiltInCryptoProviderError(88074, "Not a MLDSA context");
                }
                else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_MLDSA_CONTEXT))
                {
                    if (FPublicKeyCrypto is TElBuiltInMLDSAPublicKeyCrypto)
                        (FPublicKeyCrypto as TElBuiltInMLDSAPublicKeyCrypto).ContextData = value;
                    else
                        throw new EElBuiltInCryptoProviderError(88074, "Not a MLDSA context");
                }
            }
        }
    }
}
