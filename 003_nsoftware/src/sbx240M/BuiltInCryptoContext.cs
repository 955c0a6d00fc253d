/*
 * Wraps one built-in cryptographic engine behind the provider's generic context interface. The
 * engine is a symmetric cipher, a public-key engine, or a hash or MAC function, chosen once by
 * Initialize from the algorithm id and recorded in FKind. Later calls dispatch on FKind, and this
 * class populates and frees only the engine field that matches it. Parameters given at
 * construction are replayed through SetContextProp once the engine exists. GetContextProp and
 * SetContextProp translate property ids into typed engine settings and throw when an id does not
 * fit the context kind, cipher mode or engine class. Destroy releases the engine before the base
 * class tears down.
 */
#pragma warning disable 1573, 1591, 0105

namespace sbx240M {
/// <summary>
/// Instances come from the two constructors below, and each of them assigns FProvider before
/// running Initialize.
/// </summary>
sealed class BuiltInCryptoContext : SBCryptoProv.TElCustomCryptoContext {

  /// <summary>
  /// Context kinds stored in FKind. KindNone remains when Initialize throws before any branch
  /// assigns a kind, for example on an unsupported algorithm id or an oversized public key.
  /// </summary>
  private const TDf KindNone = (TDf)0;
  private const TDf KindSymmetric = (TDf)1;
  private const TDf KindPublicKey = (TDf)2;
  private const TDf KindHash = (TDf)3;

  /// <summary>
  /// Operation codes stored in FOperation. Initialize sets OperationHash for hash and MAC contexts
  /// and leaves symmetric and public-key contexts at OperationNone. EstimateOutputSize reads this
  /// value to decide whether padding adds a block and which public-key operation to ask the engine
  /// about.
  /// </summary>
  private const TDq OperationNone = (TDq)0;
  private const TDq OperationEncrypt = (TDq)1;
  private const TDq OperationDecrypt = (TDq)2;
  private const TDq OperationSign = (TDq)3;
  private const TDq OperationVerify = (TDq)4;
  private const TDq OperationSignDetached = (TDq)5;
  private const TDq OperationVerifyDetached = (TDq)6;
  private const TDq OperationHash = (TDq)7;

  /// <summary>
  /// Padding codes compared with the inherited Padding property. PaddingNone is also what
  /// SetContextProp selects when the padding-type value is null or empty.
  /// </summary>
  private const int PaddingNone = 0;
  private const int PaddingPKCS5 = 1;
  private const int PaddingANSIX923 = 2;

  /// <summary>
  /// Mode values compared with FSymmetricCrypto.Mode. CCM, GCM and ModeAuthenticated unlock the
  /// generic AEAD nonce, tag-size and associated-data properties. ModeChaCha20Poly1305 unlocks the
  /// ChaCha20-Poly1305 AAD and Poly1305-mode properties. Only ModeCCM accepts the
  /// associated-data-size and payload-size properties.
  /// </summary>
  private const SBCryptoProvBuiltInSym.TSBBuiltInSymmetricMode ModeCCM = (SBCryptoProvBuiltInSym.TSBBuiltInSymmetricMode)5;
  private const SBCryptoProvBuiltInSym.TSBBuiltInSymmetricMode ModeGCM = (SBCryptoProvBuiltInSym.TSBBuiltInSymmetricMode)6;
  private const SBCryptoProvBuiltInSym.TSBBuiltInSymmetricMode ModeChaCha20Poly1305 = (SBCryptoProvBuiltInSym.TSBBuiltInSymmetricMode)7;
  private const SBCryptoProvBuiltInSym.TSBBuiltInSymmetricMode ModeAuthenticated = (SBCryptoProvBuiltInSym.TSBBuiltInSymmetricMode)8;

  /* fields */
  protected internal TDf FKind;
  /// <summary>
  /// FHashFunction, FSymmetricCrypto and FPublicKeyCrypto hold the engine. Initialize assigns only
  /// the one that matches FKind, and Destroy frees only that one. Code that reads one of these
  /// fields must check FKind first, because the other two are left unset.
  /// </summary>
  protected internal SBCryptoProvBuiltInHash.TElBuiltInHashFunction FHashFunction;
  protected internal SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto FSymmetricCrypto;
  protected internal SBCryptoProvBuiltInPKI.TElBuiltInPublicKeyCrypto FPublicKeyCrypto;
  protected internal byte[] FData;
  /// <summary>
  /// Algorithm id, assigned only after an Initialize branch has succeeded. Clone passes it back to
  /// the provider's HashInit to build a sibling context, and GetAlgorithmClass looks the class up
  /// from it.
  /// </summary>
  protected internal int FAlgorithm;
  protected internal TDq FOperation;
  
  /* methods */
  protected internal void CheckPublicKeySize(SBCryptoProv.TElCustomCryptoKey key) {
    // With no provider, no check is made, and a zero or negative MaxPublicKeySize disables the
    // limit. Example: with a limit of 4096, a 2048-bit key passes and an 8192-bit key throws
    // 88071. Initialize calls this before it creates a public-key engine, so an oversized key
    // fails before any engine object exists.
    if (FProvider != null)
      if ((FProvider.Options.MaxPublicKeySize > 0) && (key.Bits > FProvider.Options.MaxPublicKeySize))
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
  }

  protected internal override int GetAlgorithm() {
    return FAlgorithm;
  }

  /// <summary>
  /// The provider resolves the class from the stored id, so FProvider must already be set. Both
  /// constructors set it first.
  /// </summary>
  protected internal override int GetAlgorithmClass() {
    return FProvider.GetAlgorithmClass(FAlgorithm);
  }

  /// <summary>
  /// Tests the algorithm id against the symmetric, public-key, hash and MAC families in that order,
  /// and throws 88081 for an id in none of them. FKind and FOperation are reset first, so a failure
  /// before a branch assigns a kind leaves KindNone rather than a value left from an earlier call.
  /// After the engine is built, each entry of parameters is passed to SetContextProp in list order.
  /// Entries that depend on each other must therefore appear in the order in which they should take
  /// effect.
  /// </summary>
  protected internal void Initialize(int algorithm, int mode, SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCPParameters parameters) {
    FKind = KindNone;
    FOperation = OperationNone;
    if (SBConstants.__Global.IsSymmetricKeyAlgorithm(algorithm)) {
      // Symmetric engines come from the built-in provider's own factory. Any other provider type
      // is rejected with 88075 before a factory is requested.
      if (!(FProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider))
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88075, "Invalid cryptographic provider");
      // The factory is created fresh for this one instance and is released in the finally block
      // below.
      SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory factory = ((FProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).CreateSymmetricCryptoFactory() as SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory);
      try {
        // -1 marks that no MAC algorithm was supplied. Only the first parameter whose OID equals
        // SB_CTXPROP_MACALGORITHM is used. Its buffer is read as an integer with 0 as the default
        // argument, and the loop stops there.
        int macAlgorithm = -1;
        if (parameters != null)
          for (int last = parameters.Count - 1, index = 0; index <= last; ++index) {
            if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), SBCryptoProv.__Global.SB_CTXPROP_MACALGORITHM)) {
              macAlgorithm = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(parameters[index], 0);
              break;
            }
          }
        // Without a MAC algorithm, the CreateInstance overload taking the algorithm and mode is
        // used. Otherwise the overload that also takes the MAC algorithm id is used.
        if (macAlgorithm == -1)
          FSymmetricCrypto = factory.CreateInstance(algorithm, SBCryptoProvBuiltIn.__Global.u(mode));
        else
          FSymmetricCrypto = factory.CreateInstance(algorithm, macAlgorithm, SBCryptoProvBuiltIn.__Global.u(mode));
        // FKind is assigned as soon as the engine exists and before the key is attached, so the
        // kind matches the populated field even if attaching the key throws.
        FKind = KindSymmetric;
        FSymmetricCrypto.KeyMaterial = key;
      }
      finally {
        // The factory is needed only to create the instance. The finally block frees it whether
        // creation and key assignment succeeded or threw. FreeAndNil takes an object by reference,
        // hence the local copy.
        object factoryObject = factory;
        SBUtils.__Global.FreeAndNil(ref factoryObject);
      }
    }
    else if (SBConstants.__Global.IsPublicKeyAlgorithm(algorithm)) {
      // The size limit is enforced before the engine class is chosen, so any public-key algorithm
      // with an oversized key is refused with 88071.
      CheckPublicKeySize(key);
      // Each supported public-key algorithm id maps to exactly one built-in engine class. The ids
      // are not interpreted any further here, and the engine receives the key right after this
      // switch.
      switch (algorithm) {
        case 29697: FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto(); break;
        case 29698: FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInDSAPublicKeyCrypto(); break;
        case 29699: FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto(); break;
        case 29700: FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto(); break;
        case 29702: FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto(); break;
        case 29703: FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInDHPublicKeyCrypto(); break;
        case 29705: FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInECDHPublicKeyCrypto(); break;
        case 29706: FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto(); break;
        case 29707: FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto(); break;
        default: FPublicKeyCrypto = null; break;
      }
      FKind = KindPublicKey;
      FPublicKeyCrypto.KeyMaterial = key;
      // RSA engines take the AutoVerifyCreatedSignatures and HardwareCryptoUsePolicy settings from
      // the built-in provider's options when the context is created.
      if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto) {
        (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).AutoVerifyCreatedSignatures = ((FProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).AutoVerifyCreatedSignatures;
        (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HardwareCryptoUsePolicy = ((FProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy;
      }
    }
    else if (SBConstants.__Global.IsHashAlgorithm(algorithm)) {
      // Plain hashes receive only the algorithm and the provider's hardware policy, with null for
      // the parameter and key slots. Any parameters still reach the function through the
      // SetContextProp replay at the end of Initialize.
      FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(algorithm, ((FProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, null, null);
      FKind = KindHash;
      // Hash and MAC contexts are the only ones given an operation here, since hashing is the only
      // operation they have.
      FOperation = OperationHash;
    }
    else if (SBConstants.__Global.IsMACAlgorithm(algorithm)) {
      // MAC contexts require key material of the built-in MAC key type and throw 88070 otherwise.
      // The key and the raw parameter list go straight into the hash function's constructor. The
      // same parameters are then replayed once more through SetContextProp below.
      if (!(key is SBCryptoProvBuiltInHash.TElBuiltInMACKey))
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
      FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(algorithm, ((FProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, parameters, key);
      FKind = KindHash;
      FOperation = OperationHash;
    }
    else
      throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", algorithm);
    // FAlgorithm is set only once a branch has succeeded. The replay must follow engine creation
    // because SetContextProp dispatches on FKind. For hash and MAC contexts, each entry goes to
    // SetHashFunctionProp. For the other kinds, ids that SetContextProp has no branch for, such as
    // the MAC algorithm entry, are passed over without error.
    FAlgorithm = algorithm;
    if (parameters != null)
      for (int last = parameters.Count - 1, index = 0; index <= last; ++index)
        this.SetContextProp(parameters.get_OIDs(index), parameters[index]);
  }

  /// <summary>
  /// Symmetric contexts report the engine's key size, and public-key contexts report the bit length
  /// of the attached key. Hash and MAC contexts, and public-key contexts without key material,
  /// report 0.
  /// </summary>
  protected internal override int GetKeySize() {
    if (FKind == KindSymmetric)
      return FSymmetricCrypto.KeySize;
    else
      if ((FKind == KindPublicKey) && (FPublicKeyCrypto.KeyMaterial != null))
      return FPublicKeyCrypto.KeyMaterial.Bits;
    else
      return 0;
  }

  /// <summary>
  /// Key size, block size, digest size and mode are fixed by Initialize, so each of their setters
  /// always throws 88091 whatever the context kind.
  /// </summary>
  protected internal override void SetKeySize(int value) {
    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
  }

  /// <summary>
  /// Block size exists only for symmetric contexts. Other kinds throw 88092 rather than returning a
  /// placeholder. EstimateOutputSize relies on the same engine value.
  /// </summary>
  protected internal override int GetBlockSize() {
    if (FKind == KindSymmetric)
      return FSymmetricCrypto.BlockSize;
    else
      throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
  }

  protected internal override void SetBlockSize(int value) {
    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
  }

  /// <summary>
  /// Reports the digest length in bits, looked up from the hash function's algorithm, for hash and
  /// MAC contexts alike. EstimateOutputSize shifts the same value right by three to get bytes.
  /// </summary>
  protected internal override int GetDigestSize() {
    if (FKind == KindHash)
      return SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(FHashFunction.Algorithm);
    else
      throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a hash context");
  }

  protected internal override void SetDigestSize(int value) {
    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
  }

  /// <summary>
  /// Only symmetric contexts have a mode, and the integer result is derived from
  /// FSymmetricCrypto.Mode. Other kinds throw 88092.
  /// </summary>
  protected internal override int GetMode() {
    if (FKind == KindSymmetric)
      return SBCryptoProvBuiltIn.__Global.M(FSymmetricCrypto.Mode);
    else
      throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
  }

  protected internal override void SetMode(int value) {
    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
  }

  /// <summary>
  /// Padding is the only engine setting here that can be both read and written through the typed
  /// accessors. Both directions go through FSymmetricCrypto.Padding.
  /// </summary>
  protected internal override int GetPadding() {
    if (FKind == KindSymmetric)
      return SBCryptoProvBuiltIn.__Global.d(FSymmetricCrypto.Padding);
    else
      throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
  }

  /// <summary>
  /// Unlike the key size, block size, digest size and mode setters, this one writes through to the
  /// symmetric engine. Hash, MAC and public-key contexts throw 88092.
  /// </summary>
  protected internal override void SetPadding(int value) {
    if (FKind == KindSymmetric)
      FSymmetricCrypto.Padding = SBCryptoProvBuiltIn.__Global.X(value);
    else
      throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
  }

  /// <summary>
  /// FProvider must be assigned before Initialize, which reads it for the provider type check, the
  /// options copied into engines and the public-key size limit.
  /// </summary>
  public BuiltInCryptoContext(int algorithm, int mode, SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCustomCryptoProvider provider, SBCryptoProv.TElCPParameters parameters) {
    FProvider = provider;
    Initialize(algorithm, mode, key, parameters);
  }

  /// <summary>
  /// Resolves the OID to an algorithm id before initialising, with true as the second argument to
  /// GetAlgorithmByOID.
  /// </summary>
  public BuiltInCryptoContext(byte[] algorithmOID, byte[] algorithmParams, int mode, SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCustomCryptoProvider provider, SBCryptoProv.TElCPParameters parameters) {
    FProvider = provider;
    int algorithm = SBConstants.__Global.GetAlgorithmByOID(algorithmOID, true);
    // 32767 is the result this constructor treats as unrecognised. In that case the error reports
    // the OID converted to text rather than the numeric id.
    if (algorithm != 32767) {
      Initialize(algorithm, mode, key, parameters);
    }
    else
      throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(algorithmOID));
  }

  /// <summary>
  /// Frees only the engine matching FKind. After each FreeAndNil, the value left in the local
  /// object reference is cast back into the field. base.Destroy runs last, after the engine has
  /// been released. A KindNone context frees nothing here.
  /// </summary>
  public override void Destroy() {
    object instance;
    if (FKind == KindSymmetric) {
      instance = FSymmetricCrypto;
      SBUtils.__Global.FreeAndNil(ref instance);
      FSymmetricCrypto = (SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto)instance;
    }
    else if (FKind == KindPublicKey) {
      instance = FPublicKeyCrypto;
      SBUtils.__Global.FreeAndNil(ref instance);
      FPublicKeyCrypto = (SBCryptoProvBuiltInPKI.TElBuiltInPublicKeyCrypto)instance;
    }
    else if (FKind == KindHash) {
      instance = FHashFunction;
      SBUtils.__Global.FreeAndNil(ref instance);
      FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)instance;
    }
    base.Destroy();
  }

  /// <summary>
  /// Dispatches on FKind. Symmetric sizes are computed here, public-key sizes are delegated to the
  /// engine for the current operation, and hash and MAC contexts return the digest length in bytes
  /// whatever the input size, for example 256 &gt;&gt; 3 = 32. A KindNone context throws 88074.
  /// </summary>
  public override long EstimateOutputSize(long inputSize) {
    long result;
    if (FKind == KindSymmetric) {
      // Rounds the input up to whole blocks and adds one extra block when encrypting with PKCS#5
      // or ANSI X9.23 padding. Example with a 16-byte block: 20 bytes gives (19 / 16 + 1) * 16 =
      // 32, and encrypting with PKCS#5 adds 16 for 48. An input of 32 bytes gives 32, or 48 with
      // padding. An input of 0 gives 16, because -1 / 16 truncates to 0 in integer division.
      result = ((inputSize - 1) / FSymmetricCrypto.BlockSize + 1) * FSymmetricCrypto.BlockSize;
      if ((FOperation == OperationEncrypt) && ((Padding == PaddingPKCS5) || (Padding == PaddingANSIX923)))
        result += FSymmetricCrypto.BlockSize;
    }
    else if (FKind == KindPublicKey) {
      SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation operation;
      // Maps FOperation one-to-one onto the engine's operation enum. A public-key context whose
      // operation is OperationNone, as Initialize leaves it, or OperationHash throws 88074 instead
      // of guessing.
      switch (FOperation) {
        case OperationEncrypt: operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoEncrypt; break;
        case OperationDecrypt: operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoDecrypt; break;
        case OperationSign: operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoSign; break;
        case OperationVerify: operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoVerify; break;
        case OperationSignDetached: operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoSignDetached; break;
        case OperationVerifyDetached: operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoVerifyDetached; break;
        default: throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
      }
      result = FPublicKeyCrypto.EstimateOutputSize(inputSize, operation);
    }
    else if (FKind == KindHash)
      result = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(FHashFunction.Algorithm) >> 3);
    else
      throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
    return result;
  }

  /// <summary>
  /// Only hash and MAC contexts can be cloned, and the other kinds throw 88093. The provider's
  /// HashInit builds a fresh context with the same algorithm and key material. The hash function
  /// inside that context is then freed and replaced by the result of FHashFunction.Clone(), so the
  /// copy holds a function derived from this one rather than a newly started one.
  /// </summary>
  public override SBCryptoProv.TElCustomCryptoContext Clone(SBCryptoProv.TElCPParameters parameters= null) {
    SBCryptoProv.TElCustomCryptoContext result;
    if (FKind == KindHash) {
      result = FProvider.HashInit(FAlgorithm, FHashFunction.KeyMaterial, null, null, null);
      // HashInit may hand back a context of another class. Only a BuiltInCryptoContext exposes
      // FHashFunction for the swap, so any other result throws 88074.
      if (result is BuiltInCryptoContext) {
        var copy = (result as BuiltInCryptoContext);
        // The function HashInit created is freed before its field is overwritten. The write-back
        // of oldHash is immediately superseded by the cloned function on the next line.
        object oldHash = copy.FHashFunction;
        SBUtils.__Global.FreeAndNil(ref oldHash);
        copy.FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)oldHash;
        copy.FHashFunction = FHashFunction.Clone();
      }
      else
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
    }
    else
      throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88093, "Cannot clone a context");
    return result;
  }

  /// <summary>
  /// Hash and MAC contexts pass every id and the default value straight to the hash function. For
  /// the other kinds, the id is compared with each known property in turn. A known id that does not
  /// fit the context throws: 88092 for the wrong kind or engine class, 88076 for the wrong cipher
  /// mode, and 88074 for some public-key properties read from a non-public-key context. An unknown
  /// id returns defaultValue.
  /// </summary>
  public override byte[] GetContextProp(byte[] propId, byte[] defaultValue= null) {
    // Starts as an empty array, which is what a matched branch returns when none of its cases
    // assigns a value. One example is the hash-algorithm property on a public-key engine other
    // than RSA, Elgamal or ECDSA.
    byte[] result = SBUtils.__Global.EmptyArray();
    if (FKind == KindHash) {
      result = FHashFunction.GetHashFunctionProp(propId, defaultValue);
      return result;
    }
    // Keystream skipping is allowed whenever the symmetric engine reports support for this
    // property, and the engine itself produces the buffer. Any other context throws 88092.
    if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES)) {
      if (FKind == KindSymmetric && FSymmetricCrypto.SupportsContextProp(SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))
        result = FSymmetricCrypto.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES, SBUtils.__Global.EmptyArray());
      else
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RC4 context");
    }
    else {
      // Boolean properties are returned as buffers built by GetBufferFromBool, and integer
      // properties as buffers built by GetBufferFromInteger.
      if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN)) {
        if (FKind == KindSymmetric)
          result = SBCryptoProvUtils.__Global.GetBufferFromBool(FSymmetricCrypto.CTRLittleEndian);
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE)) {
        // Returns a copy of the stored constant for PKCS#5 or ANSI X9.23 padding, and an empty
        // array for no padding. SetContextProp maps an empty array back to PaddingNone.
        if (FKind == KindSymmetric)
          if (Padding == PaddingPKCS5)
            result = SBBufferUtils.__Global.CloneArray(SBCryptoProvBuiltIn.__Global.s);
          else
            if (Padding == PaddingANSIX923)
            result = SBBufferUtils.__Global.CloneArray(SBCryptoProvBuiltIn.__Global.K);
          else
            result = SBUtils.__Global.EmptyArray();
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE)) {
        // The nonce is readable in CCM, GCM and the generic authenticated mode, or in any engine
        // that reports support for the nonce property. A symmetric context in another mode throws
        // 88076. The caller receives a copy of the nonce.
        if (FKind == KindSymmetric)
          if ((FSymmetricCrypto.Mode == ModeCCM || FSymmetricCrypto.Mode == ModeGCM || FSymmetricCrypto.Mode == ModeAuthenticated) || FSymmetricCrypto.SupportsContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
            result = SBBufferUtils.__Global.CloneArray(FSymmetricCrypto.Nonce);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE)) {
        // Tag size follows the same mode-or-support rule as the nonce and is returned as an
        // integer buffer.
        if (FKind == KindSymmetric)
          if ((FSymmetricCrypto.Mode == ModeCCM || FSymmetricCrypto.Mode == ModeGCM || FSymmetricCrypto.Mode == ModeAuthenticated) || FSymmetricCrypto.SupportsContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
            result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FSymmetricCrypto.TagSize);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA)) {
        // Associated data is reported as a flag. Unlike the nonce and tag size, it is allowed only
        // by mode, not by engine support.
        if (FKind == KindSymmetric)
          if (FSymmetricCrypto.Mode == ModeCCM || FSymmetricCrypto.Mode == ModeGCM || FSymmetricCrypto.Mode == ModeAuthenticated)
            result = SBCryptoProvUtils.__Global.GetBufferFromBool(FSymmetricCrypto.AssociatedData);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE)) {
        // The CCM associated-data size and payload size are cast to int and returned as integer
        // buffers. Any mode other than CCM throws 88076.
        if (FKind == KindSymmetric)
          if (FSymmetricCrypto.Mode == ModeCCM)
            result = SBCryptoProvUtils.__Global.GetBufferFromInteger((int)FSymmetricCrypto.AssociatedDataSize);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE)) {
        if (FKind == KindSymmetric)
          if (FSymmetricCrypto.Mode == ModeCCM)
            result = SBCryptoProvUtils.__Global.GetBufferFromInteger((int)FSymmetricCrypto.PayloadSize);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER)) {
        // The ChaCha20 counter needs only engine support, with no mode check, and the engine
        // builds the returned buffer.
        if (FKind == KindSymmetric && FSymmetricCrypto.SupportsContextProp(SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))
          result = FSymmetricCrypto.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER, SBUtils.__Global.EmptyArray());
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD)) {
        // The three ChaCha20-Poly1305 properties need both engine support and
        // ModeChaCha20Poly1305. Support without that mode throws 88076, and no support at all
        // throws 88092.
        if (FKind == KindSymmetric && FSymmetricCrypto.SupportsContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
          if (FSymmetricCrypto.Mode == ModeChaCha20Poly1305)
            result = FSymmetricCrypto.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD, SBUtils.__Global.EmptyArray());
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG)) {
        if (FKind == KindSymmetric && FSymmetricCrypto.SupportsContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
          if (FSymmetricCrypto.Mode == ModeChaCha20Poly1305)
            result = FSymmetricCrypto.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG, SBUtils.__Global.EmptyArray());
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE)) {
        if (FKind == KindSymmetric && FSymmetricCrypto.SupportsContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
          if (FSymmetricCrypto.Mode == ModeChaCha20Poly1305)
            result = FSymmetricCrypto.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE, SBUtils.__Global.EmptyArray());
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX)) {
        // Only RSA engines carry the algorithm-prefix flag. Every other kind or engine class
        // throws 88092.
        if ((FKind == KindPublicKey) && (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto))
          result = SBCryptoProvUtils.__Global.GetBufferFromBool((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).UseAlgorithmPrefix);
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH)) {
        // Every public-key engine exposes InputIsHash, so only the kind is checked.
        if (FKind == KindPublicKey)
          result = SBCryptoProvUtils.__Global.GetBufferFromBool(FPublicKeyCrypto.InputIsHash);
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a public key operation context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM)) {
        // An RSA engine in SSL3 mode reports the SSL3 marker OID instead of a hash OID. Otherwise
        // RSA, Elgamal and ECDSA report the OID of their configured hash algorithm.
        if (FKind == KindPublicKey)
          if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
            if ((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType == SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3)
              result = SBConstants.__Global.SB_OID_SSL3;
            else
              result = SBConstants.__Global.GetOIDByHashAlgorithm((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HashAlgorithm);
          else
            if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto)
            result = SBConstants.__Global.GetOIDByHashAlgorithm((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto).HashAlgorithm);
          else
            if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto)
            result = SBConstants.__Global.GetOIDByHashAlgorithm((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto).HashAlgorithm);
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID)) {
        // Returns a copy of the RSA engine's hash function OID. A public-key engine of another
        // class throws 88092.
        if (FKind == KindPublicKey)
          if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
            result = SBBufferUtils.__Global.CloneArray((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HashFuncOID);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME)) {
        // Maps the RSA crypto type to one of three stored scheme values: one for OAEP, one for
        // PSS, and a third for every other type. An SSL3 context therefore reports the same value
        // as a PKCS#1 context.
        if (FKind == KindPublicKey)
          if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
            if ((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType == SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP)
              result = SBCryptoProvBuiltIn.__Global.v;
            else
              if ((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType == SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
              result = SBCryptoProvBuiltIn.__Global.U;
            else
              result = SBCryptoProvBuiltIn.__Global.r;
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE)) {
        // Salt size, trailer field and MGF algorithm exist only on RSA engines. Another public-key
        // engine throws 88092, and any non-public-key context throws 88074.
        if (FKind == KindPublicKey)
          if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
            result = SBCryptoProvUtils.__Global.GetBufferFromInteger((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).SaltSize);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD)) {
        if (FKind == KindPublicKey)
          if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
            result = SBCryptoProvUtils.__Global.GetBufferFromInteger((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).TrailerField);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM)) {
        // The RSA engine stores the MGF algorithm as an id, which is converted to its OID for the
        // caller.
        if (FKind == KindPublicKey)
          if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
            result = SBConstants.__Global.GetOIDByAlgorithm((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).MGFAlgorithm);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA)) {
        // The plain-ECDSA flag is reported as a boolean buffer. Other public-key engines throw
        // 88092.
        if (FKind == KindPublicKey)
          if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto)
            result = SBCryptoProvUtils.__Global.GetBufferFromBool((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto).PlainECDSA);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a ECDSA context");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM)) {
        // The three GOST 34.10-2001 buffers (UKM, ephemeral key and CEK MAC) are returned as
        // copies. Any other public-key engine throws 88092.
        if (FKind == KindPublicKey)
          if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
            result = SBBufferUtils.__Global.CloneArray((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).UKM);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY)) {
        if (FKind == KindPublicKey)
          if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
            result = SBBufferUtils.__Global.CloneArray((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).EphemeralKey);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC)) {
        if (FKind == KindPublicKey)
          if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
            result = SBBufferUtils.__Global.CloneArray((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).CEKMAC);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
      }
      else
        result = defaultValue;
    }
    // defaultValue is reached only when the id matched none of the known properties. A matched
    // property never returns it.
    return result;
  }

  /// <summary>
  /// Hash and MAC contexts pass every id to the hash function. Other kinds compare the id with each
  /// known property, using the same kind, mode and engine checks as GetContextProp. An id matching
  /// no branch is passed over without error, which is how Initialize's replay ignores entries such
  /// as the MAC algorithm. The GOST 28147-89 and EdDSA settings can be written here but have no
  /// counterpart in GetContextProp.
  /// </summary>
  public override void SetContextProp(byte[] propId, byte[] value) {
    if (FKind == KindHash) {
      FHashFunction.SetHashFunctionProp(propId, value);
      return;
    }
    // Keystream skipping is forwarded to the engine whenever the symmetric engine reports support
    // for it.
    if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES)) {
      if (FKind == KindSymmetric && FSymmetricCrypto.SupportsContextProp(SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))
        FSymmetricCrypto.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES, value);
      else
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RC4 context");
    }
    else {
      bool flag;
      // GetBoolFromBuffer is given false as its default argument here and for every other boolean
      // property below.
      if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN)) {
        if (FKind == KindSymmetric) {
          flag = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
          FSymmetricCrypto.CTRLittleEndian = flag;
        }
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET)) {
        // The three GOST 28147-89 settings are forwarded unchanged to a symmetric engine that
        // reports support for each id. Otherwise they throw 88092.
        if (FKind == KindSymmetric && FSymmetricCrypto.SupportsContextProp(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET))
          FSymmetricCrypto.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET, value);
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 28147-89 context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS)) {
        if (FKind == KindSymmetric && FSymmetricCrypto.SupportsContextProp(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS))
          FSymmetricCrypto.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS, value);
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 28147-89 context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING)) {
        if (FKind == KindSymmetric && FSymmetricCrypto.SupportsContextProp(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING))
          FSymmetricCrypto.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING, value);
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 28147-89 context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM)) {
        // The GOST 34.10-2001 buffers are assigned as given, while the matching getters hand back
        // copies.
        if (FKind == KindPublicKey && (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto))
          (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).UKM = value;
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY)) {
        if (FKind == KindPublicKey && (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto))
          (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).EphemeralKey = value;
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC)) {
        if (FKind == KindPublicKey && (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto))
          (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).CEKMAC = value;
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE)) {
        // The nonce is stored as a copy of the caller's buffer, under the same mode-or-support
        // rule used when it is read.
        if (FKind == KindSymmetric)
          if ((FSymmetricCrypto.Mode == ModeCCM || FSymmetricCrypto.Mode == ModeGCM || FSymmetricCrypto.Mode == ModeAuthenticated) || FSymmetricCrypto.SupportsContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
            FSymmetricCrypto.Nonce = SBBufferUtils.__Global.CloneArray(value);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE)) {
        // Integer properties are parsed with GetIntegerPropFromBuffer, using 0 as its default
        // argument.
        if (FKind == KindSymmetric)
          if ((FSymmetricCrypto.Mode == ModeCCM || FSymmetricCrypto.Mode == ModeGCM || FSymmetricCrypto.Mode == ModeAuthenticated) || FSymmetricCrypto.SupportsContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
            FSymmetricCrypto.TagSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA)) {
        // The associated-data flag is accepted only in CCM, GCM or the generic authenticated mode,
        // regardless of engine support.
        if (FKind == KindSymmetric)
          if (FSymmetricCrypto.Mode == ModeCCM || FSymmetricCrypto.Mode == ModeGCM || FSymmetricCrypto.Mode == ModeAuthenticated)
            FSymmetricCrypto.AssociatedData = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE)) {
        // Only CCM mode accepts the associated-data size and payload size. Every other mode throws
        // 88076.
        if (FKind == KindSymmetric)
          if (FSymmetricCrypto.Mode == ModeCCM)
            FSymmetricCrypto.AssociatedDataSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE)) {
        if (FKind == KindSymmetric)
          if (FSymmetricCrypto.Mode == ModeCCM)
            FSymmetricCrypto.PayloadSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE)) {
        // Only the strings pkcs#5 and ansix923 select a padding scheme. A null or empty value
        // selects no padding, and any other value throws 88082 with the value shown as text. The
        // choice is written through the inherited Padding property.
        if (FKind == KindSymmetric)
          if (SBBufferUtils.__Global.CompareContent(value, SBUtils.__Global.BytesOfString("pkcs#5")))
            Padding = PaddingPKCS5;
          else
            if (SBBufferUtils.__Global.CompareContent(value, SBUtils.__Global.BytesOfString("ansix923")))
            Padding = PaddingANSIX923;
          else
            if ((value == null ? 0 : value.Length) == 0)
            Padding = PaddingNone;
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88082, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(value));
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER)) {
        // Writing the ChaCha20 counter needs only engine support. AAD and Poly1305-mode writes
        // also need ModeChaCha20Poly1305, while the tag write at the next branch needs only
        // support.
        if (FKind == KindSymmetric && FSymmetricCrypto.SupportsContextProp(SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))
          FSymmetricCrypto.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER, value);
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD)) {
        if (FKind == KindSymmetric && FSymmetricCrypto.SupportsContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
          if (FSymmetricCrypto.Mode == ModeChaCha20Poly1305)
            FSymmetricCrypto.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD, value);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG)) {
        if (FKind == KindSymmetric && FSymmetricCrypto.SupportsContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
          FSymmetricCrypto.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG, value);
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE)) {
        if (FKind == KindSymmetric && FSymmetricCrypto.SupportsContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
          if (FSymmetricCrypto.Mode == ModeChaCha20Poly1305)
            FSymmetricCrypto.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE, value);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX)) {
        // Only RSA engines take the algorithm-prefix flag. Other contexts throw 88092.
        if ((FKind == KindPublicKey) && (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto))
        {
          flag = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
          (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).UseAlgorithmPrefix = flag;
        }
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH)) {
        // InputIsHash applies to any public-key engine, so only the kind is checked.
        if (FKind == KindPublicKey)
        {
          flag = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
          FPublicKeyCrypto.InputIsHash = flag;
        }
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a public key operation context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM)) {
        // For RSA, the SSL3 OID switches the engine to SSL3 mode. Any other OID switches it to
        // PKCS#1 and sets its hash algorithm, which overrides an OAEP or PSS scheme set earlier.
        // In a parameter list, the hash algorithm therefore has to come before the algorithm
        // scheme. Elgamal, ECDSA and both GOST engines take only the hash algorithm. Other
        // public-key engines and non-public-key contexts are left unchanged without error.
        if (FKind == KindPublicKey)
          if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
            if (SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_SSL3)) {
              (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3;
            }
            else {
              (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
              (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
            }
          else
            if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto)
            (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
          else
            if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto)
            (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
          else
            if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto)
            (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
          else
            if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
            (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID)) {
        // The RSA hash function OID is stored as the given buffer. A public-key engine of another
        // class throws 88092.
        if (FKind == KindPublicKey)
          if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
            (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HashFuncOID = value;
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME)) {
        // The value must equal one of the three stored scheme constants, which select PKCS#1, OAEP
        // or PSS. Any other value throws 88082. Setting the scheme leaves the hash algorithm
        // untouched, so it keeps a hash algorithm set by an earlier entry.
        if (FKind == KindPublicKey)
          if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
            if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltIn.__Global.r))
              (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
            else
              if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltIn.__Global.v))
              (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP;
            else
              if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltIn.__Global.U))
              (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS;
            else
              throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88082, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(value));
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a RSA context");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE)) {
        // Salt size and trailer field are RSA-only integers parsed with 0 as the default argument.
        // The wrong engine or kind throws 88074.
        if (FKind == KindPublicKey)
          if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
            (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).SaltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a RSA context");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD)) {
        if (FKind == KindPublicKey)
          if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
            (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).TrailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a RSA context");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM)) {
        // The MGF algorithm is resolved from its OID with false as the second argument, whereas
        // the OID constructor passes true.
        if (FKind == KindPublicKey)
          if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
            (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).MGFAlgorithm = SBConstants.__Global.GetAlgorithmByOID(value, false);
          else
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a RSA context");
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA)) {
        // Plain ECDSA and the two EdDSA properties check only the engine class, not FKind. In a
        // symmetric context, FPublicKeyCrypto is never assigned, so the class test fails and the
        // call throws 88074.
        if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto)
          (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto).PlainECDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a ECDSA context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_EDDSA_HASHED_EDDSA)) {
        // The hashed-EdDSA flag is parsed as a boolean with false as its default argument.
        if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto)
          (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto).HashEdDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a EdDSA context");
      }
      else
        if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_EDDSA_CONTEXT)) {
        // EdDSA context data is stored on the engine as the given buffer, without a copy being
        // made here.
        if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto)
          (FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto).ContextData = value;
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a EdDSA context");
      }
    }
  }
}
} // end of namespace sbx240M
