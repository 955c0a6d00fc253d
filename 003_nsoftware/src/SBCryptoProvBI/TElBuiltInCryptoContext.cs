/*
 * Wraps one built-in symmetric cipher, public-key engine, or hash/MAC function behind the
 * provider's generic crypto context. The algorithm's category, fixed when the context is
 * constructed, decides which one. Both constructors store the provider and call Init, which sets
 * FContextType and creates the helper object for that category. Every later getter, property
 * accessor, size estimate, Clone and Destroy branches on FContextType to reach that helper.
 * Context properties travel as byte buffers keyed by byte-array property IDs: hash contexts
 * forward them to the hash function, while symmetric and public-key contexts decode them here into
 * typed settings on the helper. Parameters passed at construction are replayed through
 * SetContextProp, in list order, once the helper exists.
 */
using SBUtils;

namespace SBCryptoProvBI
{
	/// <summary>
	/// Behaviour is driven by FContextType: only the helper field matching that value is created,
	/// queried or freed. Methods therefore check the type, and often the helper's concrete class or
	/// cipher mode, before touching a helper.
	/// </summary>
	sealed class TElBuiltInCryptoContext : SBCryptoProv.TElCustomCryptoContext
	{
		/// <summary>
		/// Category chosen by Init. It stays bctUndefined until a category branch gets far enough
		/// to set it, and it is the switch key for nearly every method below.
		/// </summary>
		internal TSBBuiltInContextType FContextType;
		/// <summary>
		/// Used only by bctHash contexts, which cover both plain hashes and MACs.
		/// </summary>
		internal SBCryptoProvBuiltInHash.TElBuiltInHashFunction FHashFunction;
		/// <summary>
		/// Used only by bctSymmetric contexts.
		/// </summary>
		internal SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto FSymmetricCrypto;
		/// <summary>
		/// Used only by bctPublicKey contexts; its concrete subclass decides which public-key
		/// properties are accepted.
		/// </summary>
		internal SBCryptoProvBuiltInPKI.TElBuiltInPublicKeyCrypto FPublicKeyCrypto;
		internal byte[] FData;
		/// <summary>
		/// Algorithm number given to Init. It is stored only after a category branch has succeeded,
		/// so an unsupported algorithm never gets recorded.
		/// </summary>
		internal int FAlgorithm;
		/// <summary>
		/// Init sets this to bcoHash for hash and MAC contexts and leaves it at bcoNone for the
		/// others. EstimateOutputSize reads it to decide on extra padding and to pick the
		/// public-key operation.
		/// </summary>
		internal TSBBuiltInContextOperation FOperation;
		/// <summary>
		/// Enforces MaxPublicKeySize only when a provider is attached and the limit is positive.
		/// With a limit of 4096, an 8192-bit key throws and a 2048-bit key passes; a limit of 0
		/// disables the check. Init calls this before creating any public-key engine, so an
		/// oversized key fails before anything is allocated.
		/// </summary>
		internal void CheckPublicKeySize(SBCryptoProv.TElCustomCryptoKey key)
		{
			if (FProvider != null)
				if (FProvider.Options.MaxPublicKeySize > 0 && key.Bits > FProvider.Options.MaxPublicKeySize)
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");

		}
		protected internal override int GetAlgorithm()
		{
			return FAlgorithm;
		}
		/// <summary>
		/// Delegates to the provider, so the class comes from the provider's mapping of FAlgorithm
		/// rather than from FContextType.
		/// </summary>
		protected internal override int GetAlgorithmClass()
		{
			return FProvider.GetAlgorithmClass(FAlgorithm);
		}
		/// <summary>
		/// Builds the helper for the algorithm's category, tested in the order symmetric, public
		/// key, hash, MAC. The first matching test wins, and an algorithm matching none throws with
		/// its number. After a branch succeeds, FAlgorithm is stored and every parameter entry is
		/// replayed through SetContextProp. The list is therefore applied in its own order against
		/// the finished helper, and that order matters for properties that overwrite each other.
		/// </summary>
		internal void Init(int algorithm, int mode, SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCPParameters parameters)
		{
			TElBuiltInCryptoContext ctx = this;
			// Both fields are reset before any branch runs, so a branch that throws before setting
			// its category leaves the context marked undefined.
			FContextType = TSBBuiltInContextType.bctUndefined;
			FOperation = TSBBuiltInContextOperation.bcoNone;

			SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory factory;
			int macAlgorithm, last, i;

			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(algorithm))
			{
				// The symmetric path needs the built-in provider's factory, so any other provider
				// type is rejected before anything is allocated.
				if (!(FProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider))
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88075, "Invalid cryptographic provider");
				factory = (FProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).CreateSymmetricCryptoFactory() as SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory;
				try
				{
					// A value of -1 means no MAC algorithm was supplied. The scan stops at the
					// first parameter whose ID matches SB_CTXPROP_MACALGORITHM, so later entries
					// with the same ID do not affect the choice here.
					macAlgorithm = -1;
					if (parameters != null)
					{
						last = parameters.Count - 1;
						for (i = 0; i <= last; i++)
							if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBCryptoProv.__Global.SB_CTXPROP_MACALGORITHM))
							{
								macAlgorithm = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(parameters[i], 0);
								break;
							}
					}
					// The MAC-aware overload is chosen only when a MAC algorithm was found. In
					// both cases the mode is converted from the provider's numbering into the
					// built-in one; GetMode converts it back.
					if (macAlgorithm == -1)
						FSymmetricCrypto = factory.CreateInstance(algorithm, SBCryptoProvBuiltIn.__Global.ModeToBuiltInMode(mode));
					else
						FSymmetricCrypto = factory.CreateInstance(algorithm, macAlgorithm, SBCryptoProvBuiltIn.__Global.ModeToBuiltInMode(mode));
					FContextType = TSBBuiltInContextType.bctSymmetric;
					FSymmetricCrypto.KeyMaterial = key;
				}
				finally
				{
					// Freed in finally, so the factory is released whether CreateInstance succeeds
					// or throws.
					object obj = factory;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			else if (SBConstants.__Global.IsPublicKeyAlgorithm(algorithm))
			{
				ctx.CheckPublicKeySize(key);
				// Each case value selects one public-key engine class. Any other public-key
				// algorithm number reaches the default branch, which creates no engine.
				switch (algorithm)
				{
					case 29697:
						FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto();
						break;
					case 29698:
						FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInDSAPublicKeyCrypto();
						break;
					case 29699:
						FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto();
						break;
					case 29703:
						FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInDHPublicKeyCrypto();
						break;
					case 29702:
						FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto();
						break;
					case 29705:
						FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInECDHPublicKeyCrypto();
						break;
					case 29707:
						FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto();
						break;
					case 29700:
						FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto();
						break;
					case 29706:
						FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto();
						break;
					default:
						FPublicKeyCrypto = null;
						break;
				}
				// The key is handed to the engine only after CheckPublicKeySize has accepted it.
				FContextType = TSBBuiltInContextType.bctPublicKey;
				FPublicKeyCrypto.KeyMaterial = key;
				// Only the RSA engine receives the provider options AutoVerifyCreatedSignatures
				// and HardwareCryptoUsePolicy, and only here at initialisation.
				if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
				{
					(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).AutoVerifyCreatedSignatures = ((FProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).AutoVerifyCreatedSignatures;
					(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HardwareCryptoUsePolicy = ((FProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy;
				}
			}
			else if (SBConstants.__Global.IsHashAlgorithm(algorithm))
			{
				// A plain hash is built with no parameters and no key. The parameters still reach
				// the hash function afterwards, because SetContextProp forwards every property of
				// a hash context to it.
				FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(algorithm, ((FProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, null, null);
				FContextType = TSBBuiltInContextType.bctHash;
				FOperation = TSBBuiltInContextOperation.bcoHash;
			}
			else if (SBConstants.__Global.IsMACAlgorithm(algorithm))
			{
				// A MAC needs key material of the built-in MAC key class. Anything else is
				// rejected before the function is built, including a null key, since an is-test on
				// null is false.
				if (!(key is SBCryptoProvBuiltInHash.TElBuiltInMACKey))
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
				// Unlike the plain hash branch, the MAC function receives the parameters and key
				// when it is constructed. The same parameters then reach it a second time through
				// the replay below.
				FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(algorithm, ((FProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, parameters, key);
				FContextType = TSBBuiltInContextType.bctHash;
				FOperation = TSBBuiltInContextOperation.bcoHash;
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", algorithm);
			FAlgorithm = algorithm;
			// The replay runs after FContextType is set so that SetContextProp routes each
			// property to the right helper. A property ID that matches no branch of SetContextProp
			// is ignored, while a known ID sent to the wrong kind of context throws.
			if (parameters != null)
			{
				last = parameters.Count - 1;
				for (i = 0; i <= last; i++)
					SetContextProp(parameters.get_OIDs(i), parameters[i]);
			}
		}
		/// <summary>
		/// Symmetric contexts report the cipher's key size, and public-key contexts report key bits
		/// when key material is present. Hash and MAC contexts, and public-key contexts without a
		/// key, report 0 instead of throwing.
		/// </summary>
		protected internal override int GetKeySize()
		{
			if (FContextType == TSBBuiltInContextType.bctSymmetric)
				return FSymmetricCrypto.KeySize;
			else if (FContextType == TSBBuiltInContextType.bctPublicKey && FPublicKeyCrypto.KeyMaterial != null)
				return FPublicKeyCrypto.KeyMaterial.Bits;
			else
				return 0;
		}
		/// <summary>
		/// Key size, block size, digest size and mode are fixed by Init, so each of their setters
		/// always throws the read-only error. Padding is the only one of these settings that can be
		/// changed after construction.
		/// </summary>
		protected internal override void SetKeySize(int value)
		{
			throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
		}
		/// <summary>
		/// Block size exists only for symmetric contexts. Other categories throw here rather than
		/// return 0 as GetKeySize does.
		/// </summary>
		protected internal override int GetBlockSize()
		{
			if (FContextType == TSBBuiltInContextType.bctSymmetric)
				return FSymmetricCrypto.BlockSize;
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
		}
		protected internal override void SetBlockSize(int value)
		{
			throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
		}
		/// <summary>
		/// The digest size is reported in bits from the hash algorithm. EstimateOutputSize divides
		/// the same value by 8 to get bytes.
		/// </summary>
		protected internal override int GetDigestSize()
		{
			if (FContextType == TSBBuiltInContextType.bctHash)
				return SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(FHashFunction.Algorithm);
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a hash context");
		}
		protected internal override void SetDigestSize(int value)
		{
			throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
		}
		/// <summary>
		/// Converts the built-in mode back into the provider's numbering, the reverse of the
		/// conversion Init applied.
		/// </summary>
		protected internal override int GetMode()
		{
			if (FContextType == TSBBuiltInContextType.bctSymmetric)
				return SBCryptoProvBuiltIn.__Global.BuiltInModeToMode(FSymmetricCrypto.Mode);
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
		}
		protected internal override void SetMode(int value)
		{
			throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
		}
		protected internal override int GetPadding()
		{
			if (FContextType == TSBBuiltInContextType.bctSymmetric)
				return SBCryptoProvBuiltIn.__Global.BuiltInPaddingToPadding(FSymmetricCrypto.Padding);
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
		}
		/// <summary>
		/// Translates the provider padding number into the built-in enumeration. SetContextProp's
		/// padding-type branch assigns Padding 1, 2 or 0 on this same context from the names pkcs#5
		/// and ansix923 and from an empty value.
		/// </summary>
		protected internal override void SetPadding(int value)
		{
			if (FContextType == TSBBuiltInContextType.bctSymmetric)
				FSymmetricCrypto.Padding = SBCryptoProvBuiltIn.__Global.PaddingToBuiltInPadding(value);
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
		}
		/// <summary>
		/// The provider must be stored before Init runs, because Init reads FProvider for the
		/// symmetric factory, the options and the key-size limit.
		/// </summary>
		public TElBuiltInCryptoContext(int algorithm, int mode, SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCustomCryptoProvider provider, SBCryptoProv.TElCPParameters parameters)
		{
			TElBuiltInCryptoContext ctx = this;
			FProvider = provider;
			ctx.Init(algorithm, mode, key, parameters);
		}
		/// <summary>
		/// Resolves the OID to an algorithm number first. A result of 32767 is treated as
		/// unsupported and reported with the OID in text form, and Init is not called.
		/// </summary>
		public TElBuiltInCryptoContext(byte[] algOID, byte[] algParams, int mode, SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCustomCryptoProvider provider, SBCryptoProv.TElCPParameters parameters)
		{
			TElBuiltInCryptoContext ctx = this;
			FProvider = provider;
			int algorithm = SBConstants.__Global.GetAlgorithmByOID(algOID, true);
			if (algorithm != 32767)
			{
				ctx.Init(algorithm, mode, key, parameters);
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(algOID));
		}
		/// <summary>
		/// Frees only the helper that FContextType marks as in use, writes the reference that
		/// FreeAndNil leaves in obj back to that field, and then lets the base class finish. An
		/// undefined context frees nothing here.
		/// </summary>
		public override void Destroy()
		{
			object obj;
			if (FContextType == TSBBuiltInContextType.bctSymmetric)
			{
				obj = FSymmetricCrypto;
				SBUtils.__Global.FreeAndNil(ref obj);
				FSymmetricCrypto = (obj as SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto);
			}
			else if (FContextType == TSBBuiltInContextType.bctPublicKey)
			{
				obj = FPublicKeyCrypto;
				SBUtils.__Global.FreeAndNil(ref obj);
				FPublicKeyCrypto = (obj as SBCryptoProvBuiltInPKI.TElBuiltInPublicKeyCrypto);
			}
			else if (FContextType == TSBBuiltInContextType.bctHash)
			{
				obj = FHashFunction;
				SBUtils.__Global.FreeAndNil(ref obj);
				FHashFunction = (obj as SBCryptoProvBuiltInHash.TElBuiltInHashFunction);
			}
			base.Destroy();
		}
		/// <summary>
		/// Gives an estimate of the output size from the current state. A symmetric context rounds
		/// the input up to whole blocks: with a block size of 16, 20 gives ((20 - 1) / 16 + 1) * 16
		/// = 32 and 16 gives 16. An input of 0 also gives 16, because C# integer division truncates
		/// -1 / 16 to 0. A hash context returns the digest length in bytes, such as 32 for a
		/// 256-bit digest, whatever the input size.
		/// </summary>
		public override long EstimateOutputSize(long inputSize)
		{
			long result;
			if (FContextType == TSBBuiltInContextType.bctSymmetric)
			{
				result = ((inputSize - 1L) / FSymmetricCrypto.BlockSize + 1L) * FSymmetricCrypto.BlockSize;
				// A whole extra block is added only while encrypting with padding 1 or 2, the
				// values SetContextProp uses for pkcs#5 and ansix923. The 20-byte example becomes
				// 48 and the 16-byte one becomes 32, while decryption and unpadded encryption keep
				// the rounded size.
				if (FOperation == TSBBuiltInContextOperation.bcoEncrypt && (Padding == 1 || Padding == 2))
					result = result + FSymmetricCrypto.BlockSize;
			}
			else if (FContextType == TSBBuiltInContextType.bctPublicKey)
			{
				SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation operation;
				// Public-key estimates depend on the operation. Init leaves FOperation at bcoNone
				// for these contexts, so until it is set to one of the six listed operations the
				// default branch throws the invalid-context error.
				switch (FOperation)
				{
					case TSBBuiltInContextOperation.bcoEncrypt:
						operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoEncrypt;
						break;
					case TSBBuiltInContextOperation.bcoDecrypt:
						operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoDecrypt;
						break;
					case TSBBuiltInContextOperation.bcoSign:
						operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoSign;
						break;
					case TSBBuiltInContextOperation.bcoVerify:
						operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoVerify;
						break;
					case TSBBuiltInContextOperation.bcoSignDetached:
						operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoSignDetached;
						break;
					case TSBBuiltInContextOperation.bcoVerifyDetached:
						operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoVerifyDetached;
						break;
					default:
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
				result = FPublicKeyCrypto.EstimateOutputSize(inputSize, operation);
			}
			else if (FContextType == TSBBuiltInContextType.bctHash)
				result = SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(FHashFunction.Algorithm) / 8;
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			return result;
		}
		/// <summary>
		/// Only hash and MAC contexts can be cloned; every other category throws. A new context is
		/// requested from the provider for the same algorithm and key, and its freshly built hash
		/// function is freed. A clone of this context's hash function takes its place, so the copy
		/// starts from this function's clone rather than from a new one. If the provider returns a
		/// context of another class, the invalid-context error is thrown.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext Clone(SBCryptoProv.TElCPParameters parameters = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (FContextType == TSBBuiltInContextType.bctHash)
			{
				// The provider receives this function's key material, so a cloned MAC context
				// keeps the same key.
				result = FProvider.HashInit(FAlgorithm, FHashFunction.KeyMaterial, null, null, null);
				if (result is TElBuiltInCryptoContext)
				{
					TElBuiltInCryptoContext context = (result as TElBuiltInCryptoContext);
					object obj = context.FHashFunction;
					SBUtils.__Global.FreeAndNil(ref obj);
					context.FHashFunction = (obj as SBCryptoProvBuiltInHash.TElBuiltInHashFunction);
					context.FHashFunction = FHashFunction.Clone();
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88093, "Cannot clone a context");
			return result;
		}
		/// <summary>
		/// Reads one property as a byte buffer. Hash and MAC contexts pass every ID, together with
		/// the default, straight to the hash function. For other contexts the ID is compared in
		/// turn against each known property. The first match checks the context type and, where
		/// needed, the helper class or cipher mode, and throws if they do not fit. An ID that
		/// matches nothing returns defaultValue, which may be null.
		/// </summary>
		public override byte[] GetContextProp(byte[] propID, byte[] defaultValue = null)
		{
			TElBuiltInCryptoContext ctx = this;
			byte[] tag = null;
			// Starting from an empty array means a branch that matches the ID but assigns nothing
			// returns an empty buffer rather than defaultValue. The hash-algorithm branch does
			// this on a non-public-key context.
			byte[] result = SBUtils.__Global.EmptyArray();
			if (FContextType == TSBBuiltInContextType.bctHash)
			{
				result = FHashFunction.GetHashFunctionProp(propID, defaultValue);
				return result;
			}
			// The keystream skip count exists only on the RC4 cipher class, so any other symmetric
			// cipher also throws.
			if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric && FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInRC4SymmetricCrypto)
					result = SBCryptoProvUtils.__Global.GetBufferFromInteger((FSymmetricCrypto as SBCryptoProvBuiltInSym.TElBuiltInRC4SymmetricCrypto).SkipKeystreamBytes);
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RC4 context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric)
					result = SBCryptoProvUtils.__Global.GetBufferFromBool(FSymmetricCrypto.CTRLittleEndian);
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric)
				{
					// Padding 1 and 2 map back to the PaddingTypePKCS5 and PaddingTypeANSIX923
					// constants. Every other value, including 0, reads as an empty buffer, which
					// SetContextProp accepts as meaning no padding.
					if (ctx.Padding == 1)
						result = SBUtils.__Global.CloneArray(SBCryptoProvBuiltIn.__Global.PaddingTypePKCS5);
					else if (ctx.Padding == 2)
						result = SBUtils.__Global.CloneArray(SBCryptoProvBuiltIn.__Global.PaddingTypeANSIX923);
					else
						result = SBUtils.__Global.EmptyArray();
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric)
				{
					// C# binds && tighter than ||, so this accepts three cases: CCM or GCM mode on
					// any cipher, any ChaCha20 cipher in any mode, and the AEAD ChaCha20-Poly1305
					// class only when it is in its AEAD mode. The tag-size branch and the matching
					// setters use the same test.
					if (((FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimCCM || (FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimGCM) || FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInChaCha20SymmetricCrypto || FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInAEADChaCha20Poly1305SymmetricCrypto && (FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimAEADChaCha20Poly1305)
						result = SBUtils.__Global.CloneArray(FSymmetricCrypto.Nonce);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric)
				{
					if (((FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimCCM || (FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimGCM) || FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInChaCha20SymmetricCrypto || FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInAEADChaCha20Poly1305SymmetricCrypto && (FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimAEADChaCha20Poly1305)
						result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FSymmetricCrypto.TagSize);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric)
				{
					// Here associated data is a boolean flag rather than bytes, and only CCM and
					// GCM carry it. The ChaCha20-Poly1305 AAD bytes have their own property.
					if ((FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimCCM || (FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimGCM)
						result = SBCryptoProvUtils.__Global.GetBufferFromBool(FSymmetricCrypto.AssociatedData);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric)
				{
					// Both CCM size properties apply only in CCM mode, and their values are cast
					// to int before being packed into the buffer.
					if ((FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimCCM)
						result = SBCryptoProvUtils.__Global.GetBufferFromInteger((int)(FSymmetricCrypto.AssociatedDataSize));
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric)
				{
					if ((FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimCCM)
						result = SBCryptoProvUtils.__Global.GetBufferFromInteger((int)(FSymmetricCrypto.PayloadSize));
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))
			{
				// The counter is unsigned and is cast to int for the buffer, so in the default
				// unchecked context a counter of 4294967295 reads back as -1. The setter's cast
				// reverses this.
				if (FContextType == TSBBuiltInContextType.bctSymmetric && FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInChaCha20SymmetricCrypto)
					result = SBCryptoProvUtils.__Global.GetBufferFromInteger((int)((FSymmetricCrypto as SBCryptoProvBuiltInSym.TElBuiltInChaCha20SymmetricCrypto).Counter));
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric && FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInAEADChaCha20Poly1305SymmetricCrypto)
				{
					if ((FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimAEADChaCha20Poly1305)
						result = SBUtils.__Global.CloneArray((FSymmetricCrypto as SBCryptoProvBuiltInSym.TElBuiltInAEADChaCha20Poly1305SymmetricCrypto).AAD);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric && FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInAEADChaCha20Poly1305SymmetricCrypto)
				{
					if ((FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimAEADChaCha20Poly1305)
					{
						// The result is sized to 16 and filled from the first 16 bytes of the
						// cipher's Tag, so exactly 16 tag bytes are exposed.
						SBUtils.__Global.SetLength(ref result, 16);
						SBUtils.__Global.SetLength(ref tag, 16);
						tag = (FSymmetricCrypto as SBCryptoProvBuiltInSym.TElBuiltInAEADChaCha20Poly1305SymmetricCrypto).Tag;
						for (int i = 0; i <= 15; i++)
							result[i] = tag[i];
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric && FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInAEADChaCha20Poly1305SymmetricCrypto)
				{
					if ((FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimAEADChaCha20Poly1305)
					{
						int polyMode;
						// Maps the Poly1305 variant to a number: pmSSL to 2, pmOpenSSH to 1 and
						// anything else to 0. The setter accepts the same numbers.
						switch ((FSymmetricCrypto as SBCryptoProvBuiltInSym.TElBuiltInAEADChaCha20Poly1305SymmetricCrypto).Poly1305Mode)
						{
							case SBPoly1305.TSBPoly1305Mode.pmSSL:
								polyMode = 2;
								break;
							case SBPoly1305.TSBPoly1305Mode.pmOpenSSH:
								polyMode = 1;
								break;
							default:
								polyMode = 0;
								break;
						}
						result = SBCryptoProvUtils.__Global.GetBufferFromInteger(polyMode);
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
			{
				// UseAlgorithmPrefix belongs to the RSA engine alone, so every other context
				// throws.
				if (FContextType == TSBBuiltInContextType.bctPublicKey && FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
					result = SBCryptoProvUtils.__Global.GetBufferFromBool((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).UseAlgorithmPrefix);
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
			{
				// InputIsHash is defined on the base public-key engine, so only the context type
				// is checked.
				if (FContextType == TSBBuiltInContextType.bctPublicKey)
					result = SBCryptoProvUtils.__Global.GetBufferFromBool(FPublicKeyCrypto.InputIsHash);
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a public key operation context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
			{
				// A non-public-key context, or an engine other than RSA, ElGamal or ECDSA, raises
				// no error here and returns the empty starting buffer.
				if (FContextType == TSBBuiltInContextType.bctPublicKey)
				{
					if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
					{
						// RSA in SSL3 mode reports SB_OID_SSL3 instead of a hash OID. This mirrors
						// the setter, which switches to SSL3 mode when it is given that value.
						if ((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType == SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3)
							result = SBConstants.__Global.SB_OID_SSL3;
						else
							result = SBConstants.__Global.GetOIDByHashAlgorithm((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HashAlgorithm);
					}
					else if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto)
						result = SBConstants.__Global.GetOIDByHashAlgorithm((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto).HashAlgorithm);
					else if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto)
						result = SBConstants.__Global.GetOIDByHashAlgorithm((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto).HashAlgorithm);
				}
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
			{
				// A non-public-key context falls through with the empty buffer, while a public-key
				// engine other than RSA throws.
				if (FContextType == TSBBuiltInContextType.bctPublicKey)
				{
					if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
						result = SBUtils.__Global.CloneArray((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HashFuncOID);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
				}
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
			{
				if (FContextType == TSBBuiltInContextType.bctPublicKey)
				{
					if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
					{
						// The scheme is derived from CryptoType. OAEP and PSS map to their own
						// constants, and every other type, SSL3 included, reports PKCS1.
						if ((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType == SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP)
							result = SBCryptoProvBuiltIn.__Global.SchemeOAEP;
						else if ((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType == SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
							result = SBCryptoProvBuiltIn.__Global.SchemePSS;
						else
							result = SBCryptoProvBuiltIn.__Global.SchemePKCS1;
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE))
			{
				if (FContextType == TSBBuiltInContextType.bctPublicKey)
				{
					// Salt size, trailer field and MGF algorithm are RSA-only and are reported
					// whatever CryptoType is currently set.
					if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
						result = SBCryptoProvUtils.__Global.GetBufferFromInteger((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).SaltSize);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD))
			{
				if (FContextType == TSBBuiltInContextType.bctPublicKey)
				{
					if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
						result = SBCryptoProvUtils.__Global.GetBufferFromInteger((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).TrailerField);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM))
			{
				if (FContextType == TSBBuiltInContextType.bctPublicKey)
				{
					if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
						result = SBConstants.__Global.GetOIDByAlgorithm((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).MGFAlgorithm);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))
			{
				if (FContextType == TSBBuiltInContextType.bctPublicKey)
				{
					// The plain-ECDSA flag exists only on the ECDSA engine, and this getter checks
					// the context type before the class.
					if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto)
						result = SBCryptoProvUtils.__Global.GetBufferFromBool((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto).PlainECDSA);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a ECDSA context");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM))
			{
				// The three GOST 34.10 properties (UKM, ephemeral key and CEK MAC) are available
				// only on the GOST 2001 engine, not the GOST 94 one, in both the getter and the
				// setter.
				if (FContextType == TSBBuiltInContextType.bctPublicKey)
				{
					if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
						result = SBUtils.__Global.CloneArray((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).UKM);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY))
			{
				if (FContextType == TSBBuiltInContextType.bctPublicKey)
				{
					if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
						result = SBUtils.__Global.CloneArray((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).EphemeralKey);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC))
			{
				if (FContextType == TSBBuiltInContextType.bctPublicKey)
				{
					if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
						result = SBUtils.__Global.CloneArray((FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).CEKMAC);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else
				result = defaultValue;
			return result;
		}
		/// <summary>
		/// Writes one property from a byte buffer, routing by ID in the same way as GetContextProp;
		/// Init also replays its parameters through here. Unlike the getter, an ID that matches no
		/// branch is silently ignored. The GOST 28147 settings and the two EdDSA options can be
		/// written but have no matching branch in the getter.
		/// </summary>
		public override void SetContextProp(byte[] propID, byte[] value)
		{
			TElBuiltInCryptoContext ctx = this;
			byte[] tag = null;
			// Hash and MAC contexts pass every ID and value to the hash function and return, so
			// none of the checks below apply to them.
			if (FContextType == TSBBuiltInContextType.bctHash)
			{
				FHashFunction.SetHashFunctionProp(propID, value);
				return;
			}
			if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric && FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInRC4SymmetricCrypto)
				{
					// The skip count is read from the buffer as an integer and applied to the RC4
					// cipher only.
					int skip = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
					(FSymmetricCrypto as SBCryptoProvBuiltInSym.TElBuiltInRC4SymmetricCrypto).SkipKeystreamBytes = skip;
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RC4 context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric)
				{
					// The flag is decoded from the buffer and applies to whichever symmetric
					// cipher is in use; no mode check is made.
					bool flag = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
					FSymmetricCrypto.CTRLittleEndian = flag;
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET))
			{
				// The GOST 28147-89 parameter set and S-box buffers are stored as given, and the
				// key-meshing flag below is decoded as a boolean. Any cipher other than the GOST
				// 28147 class throws.
				if (FContextType == TSBBuiltInContextType.bctSymmetric && FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInGOST28147SymmetricCrypto)
					(FSymmetricCrypto as SBCryptoProvBuiltInSym.TElBuiltInGOST28147SymmetricCrypto).ParamSet = value;
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 28147-89 context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric && FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInGOST28147SymmetricCrypto)
					(FSymmetricCrypto as SBCryptoProvBuiltInSym.TElBuiltInGOST28147SymmetricCrypto).SBoxes = value;
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 28147-89 context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric && FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInGOST28147SymmetricCrypto)
					(FSymmetricCrypto as SBCryptoProvBuiltInSym.TElBuiltInGOST28147SymmetricCrypto).UseKeyMeshing = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 28147-89 context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM))
			{
				// The GOST 34.10 buffers are assigned as passed, while the getter returns them
				// through CloneArray.
				if (FContextType == TSBBuiltInContextType.bctPublicKey && FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
					(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).UKM = value;
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY))
			{
				if (FContextType == TSBBuiltInContextType.bctPublicKey && FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
					(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).EphemeralKey = value;
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC))
			{
				if (FContextType == TSBBuiltInContextType.bctPublicKey && FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
					(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).CEKMAC = value;
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric)
				{
					// Uses the same AEAD test as the getter, so the nonce can be set on ChaCha20
					// ciphers in any mode as well as in CCM and GCM.
					if (((FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimCCM || (FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimGCM) || FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInChaCha20SymmetricCrypto || FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInAEADChaCha20Poly1305SymmetricCrypto && (FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimAEADChaCha20Poly1305)
						FSymmetricCrypto.Nonce = SBUtils.__Global.CloneArray(value);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric)
				{
					if (((FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimCCM || (FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimGCM) || FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInChaCha20SymmetricCrypto || FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInAEADChaCha20Poly1305SymmetricCrypto && (FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimAEADChaCha20Poly1305)
						FSymmetricCrypto.TagSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric)
				{
					if ((FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimCCM || (FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimGCM)
						FSymmetricCrypto.AssociatedData = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric)
				{
					// Both CCM sizes are accepted only in CCM mode.
					if ((FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimCCM)
						FSymmetricCrypto.AssociatedDataSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric)
				{
					if ((FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimCCM)
						FSymmetricCrypto.PayloadSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric)
				{
					// The value is compared with CompareContent against the bytes of "pkcs#5",
					// which selects padding 1, and "ansix923", which selects padding 2.
					if (SBUtils.__Global.CompareContent(value, SBUtils.__Global.BytesOfString("pkcs#5")))
						ctx.Padding = 1;
					else if (SBUtils.__Global.CompareContent(value, SBUtils.__Global.BytesOfString("ansix923")))
						ctx.Padding = 2;
					else
					{
						// A null or zero-length value clears padding to 0. Any other unrecognised
						// value throws, with the value rendered as text in the message.
						if ((value == null ? 0 : value.Length) == 0)
							ctx.Padding = 0;
						else
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88082, "Unsupported property value ({0})", SBUtils.__Global.BinaryToString(value));
					}
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))
			{
				// The integer is cast to the unsigned counter, so in the default unchecked context
				// -1 becomes 4294967295.
				if (FContextType == TSBBuiltInContextType.bctSymmetric && FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInChaCha20SymmetricCrypto)
					(FSymmetricCrypto as SBCryptoProvBuiltInSym.TElBuiltInChaCha20SymmetricCrypto).Counter = (uint)SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric && FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInAEADChaCha20Poly1305SymmetricCrypto)
				{
					if ((FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimAEADChaCha20Poly1305)
						(FSymmetricCrypto as SBCryptoProvBuiltInSym.TElBuiltInAEADChaCha20Poly1305SymmetricCrypto).AAD = SBUtils.__Global.CloneArray(value);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric && FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInAEADChaCha20Poly1305SymmetricCrypto)
				{
					if ((FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimAEADChaCha20Poly1305)
					{
						// Exactly the first 16 bytes of value become the tag, and any extra bytes
						// are ignored. Because the loop indexes bytes 0 to 15, the value must hold
						// at least 16 bytes.
						SBUtils.__Global.SetLength(ref tag, 16);
						for (int i = 0; i <= 15; i++)
							tag[i] = value[i];
						(FSymmetricCrypto as SBCryptoProvBuiltInSym.TElBuiltInAEADChaCha20Poly1305SymmetricCrypto).Tag = tag;
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
			{
				if (FContextType == TSBBuiltInContextType.bctSymmetric && FSymmetricCrypto is SBCryptoProvBuiltInSym.TElBuiltInAEADChaCha20Poly1305SymmetricCrypto)
				{
					if ((FSymmetricCrypto.Mode) == SBCryptoProvBuiltInSym.TSBBIMode.bimAEADChaCha20Poly1305)
					{
						int polyMode = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
						// 2 selects pmSSL and 1 selects pmOpenSSH. Every other number, including 0
						// and negatives, selects pmDefault, which the getter then reports as 0.
						switch (polyMode)
						{
							case 2:
								(FSymmetricCrypto as SBCryptoProvBuiltInSym.TElBuiltInAEADChaCha20Poly1305SymmetricCrypto).Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmSSL;
								break;
							case 1:
								(FSymmetricCrypto as SBCryptoProvBuiltInSym.TElBuiltInAEADChaCha20Poly1305SymmetricCrypto).Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmOpenSSH;
								break;
							default:
								(FSymmetricCrypto as SBCryptoProvBuiltInSym.TElBuiltInAEADChaCha20Poly1305SymmetricCrypto).Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
								break;
						}
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
			{
				if (FContextType == TSBBuiltInContextType.bctPublicKey && FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
				{
					// The flag is decoded from the buffer and stored on the RSA engine; other
					// engines throw.
					bool flag = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
					(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).UseAlgorithmPrefix = flag;
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
			{
				if (FContextType == TSBBuiltInContextType.bctPublicKey)
				{
					bool flag = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
					FPublicKeyCrypto.InputIsHash = flag;
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a public key operation context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
			{
				// Unlike most properties here, a non-public-key context, or an engine outside the
				// five listed classes, is ignored without an error.
				if (FContextType == TSBBuiltInContextType.bctPublicKey)
				{
					// For RSA, the SSL3 marker OID switches the engine to SSL3 mode. Any other
					// value resets CryptoType to PKCS1 and sets the hash, which undoes an earlier
					// OAEP or PSS choice. Set HASH_ALGORITHM before ALGORITHM_SCHEME, including in
					// a constructor parameter list, since that list is replayed in order.
					if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
					{
						if (SBUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_SSL3))
							(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3;
						else
						{
							(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
							(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
						}
					}
					else if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto)
						(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
					else if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto)
						(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
					else if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto)
						(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
					else if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
						(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
				}
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
			{
				// Non-public-key contexts ignore this property, while public-key engines other
				// than RSA throw.
				if (FContextType == TSBBuiltInContextType.bctPublicKey)
				{
					if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
						(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HashFuncOID = value;
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
				}
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
			{
				if (FContextType == TSBBuiltInContextType.bctPublicKey)
				{
					if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
					{
						// Only the three scheme constants are accepted. Choosing OAEP or PSS after
						// the hash algorithm keeps the hash, because this branch changes only
						// CryptoType.
						if (SBUtils.__Global.CompareContent(value, SBCryptoProvBuiltIn.__Global.SchemePKCS1))
							(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
						else if (SBUtils.__Global.CompareContent(value, SBCryptoProvBuiltIn.__Global.SchemeOAEP))
							(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP;
						else if (SBUtils.__Global.CompareContent(value, SBCryptoProvBuiltIn.__Global.SchemePSS))
							(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS;
						else
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88082, "Unsupported property value ({0})", SBUtils.__Global.BinaryToString(value));
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a RSA context");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE))
			{
				if (FContextType == TSBBuiltInContextType.bctPublicKey)
				{
					// Salt size and trailer field are stored on the RSA engine whatever CryptoType
					// is currently set.
					if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
						(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).SaltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a RSA context");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD))
			{
				if (FContextType == TSBBuiltInContextType.bctPublicKey)
				{
					if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
						(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).TrailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a RSA context");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM))
			{
				if (FContextType == TSBBuiltInContextType.bctPublicKey)
				{
					// The MGF value is an OID that is translated into an algorithm number; the
					// getter converts it back with GetOIDByAlgorithm.
					if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
						(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).MGFAlgorithm = SBConstants.__Global.GetAlgorithmByOID(value, false);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a RSA context");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))
			{
				// This branch and the two EdDSA branches test only the engine class. For a
				// symmetric context FPublicKeyCrypto is null, so the is-test fails and the error
				// is thrown.
				if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto)
					(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto).PlainECDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a ECDSA context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_EDDSA_HASHED_EDDSA))
			{
				// HashEdDSA is decoded as a boolean and the EdDSA context data below is stored as
				// given. Both can only be written.
				if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto)
					(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto).HashEdDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a EdDSA context");
			}
			else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_EDDSA_CONTEXT))
			{
				if (FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto)
					(FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto).ContextData = value;
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a EdDSA context");
			}
		}
	}
}
