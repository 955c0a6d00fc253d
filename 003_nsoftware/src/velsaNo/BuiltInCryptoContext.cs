/*
 * Wraps one of three built-in engines (a symmetric cipher, a public-key primitive, or a hash/MAC
 * function) behind the provider's generic crypto-context interface. Each constructor stores the
 * provider and calls Initialize. Initialize picks the engine from the algorithm's family, records
 * in contextKind which engine is live, and then replays every supplied parameter through
 * SetContextProp. After that, nearly every member branches on contextKind: size and mode getters
 * read the live engine, most setters refuse to change anything, and Destroy frees only the engine
 * that contextKind names. GetContextProp and SetContextProp turn OID-keyed byte-array properties
 * into typed engine settings, and throw when a property does not fit the context's kind, engine
 * class or cipher mode.
 */
namespace velsaNo
{
	/// <summary>
	/// Initialize fills one of the three engine fields and records which one in contextKind, so an
	/// instance serves a single algorithm for its whole life.
	/// </summary>
	internal sealed class BuiltInCryptoContext : SBCryptoProv.TElCustomCryptoContext
	{
		/// <summary>
		/// Stays None until Initialize has created an engine. Destroy, the getters and both
		/// property methods dispatch on it, so it must always match the engine field that is
		/// actually filled.
		/// </summary>
		protected internal Jwc contextKind;
		/// <summary>
		/// Used for both plain hash and MAC algorithms. The two differ only in whether Initialize
		/// passes parameters and key to its constructor, and both report contextKind Hash.
		/// </summary>
		protected internal SBCryptoProvBuiltInHash.TElBuiltInHashFunction hashFunction;
		/// <summary>
		/// Built through a factory in Initialize; it holds the key material, mode, padding and AEAD
		/// settings that the property methods read and write.
		/// </summary>
		protected internal SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto symmetricCrypto;
		/// <summary>
		/// Its concrete class is chosen from the algorithm id, and many properties are accepted
		/// only when it is a particular subclass, tested with "is".
		/// </summary>
		protected internal SBCryptoProvBuiltInPKI.TElBuiltInPublicKeyCrypto publicKeyCrypto;
		protected internal byte[] buffer;
		/// <summary>
		/// Assigned only at the end of a successful Initialize; Clone reuses it to ask the provider
		/// for a fresh hash context of the same algorithm.
		/// </summary>
		protected internal int algorithmId;
		/// <summary>
		/// Initialize sets it to None, or to Hash for hash and MAC contexts. EstimateOutputSize
		/// reads it to decide whether an extra padding block is reserved and which public-key
		/// operation to size for.
		/// </summary>
		protected internal JwT operation;
		/// <summary>
		/// Enforces the provider's MaxPublicKeySize option against key.Bits. A limit of zero or
		/// less disables the check, and with no provider nothing is checked. With a limit of 4096,
		/// a 2048-bit key passes and an 8192-bit key throws 88071.
		/// </summary>
		protected internal void CheckPublicKeySize(SBCryptoProv.TElCustomCryptoKey key)
		{
			if (FProvider != null)
			{
				if (FProvider.Options.MaxPublicKeySize > 0 && key.Bits > FProvider.Options.MaxPublicKeySize)
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
				}
			}
		}
		/// <summary>
		/// Returns the id stored by Initialize; for the OID constructor this is the id the OID
		/// resolved to, not the OID itself.
		/// </summary>
		protected internal override int GetAlgorithm()
		{
			int result;
			result = algorithmId;
			return result;
		}
		/// <summary>
		/// Delegates classification of the stored id to the provider, so FProvider must already be
		/// set, as both constructors ensure before Initialize runs.
		/// </summary>
		protected internal override int GetAlgorithmClass()
		{
			int result;
			result = FProvider.GetAlgorithmClass(algorithmId);
			return result;
		}
		/// <summary>
		/// Tests the algorithm against four families in order (symmetric, public key, hash, MAC);
		/// an id in none of them throws 88081. Only the symmetric branch uses mode. Once the engine
		/// exists, every parameter is forwarded to SetContextProp in list order, so a later entry
		/// overrides an earlier one for the same setting, and an entry the context rejects makes
		/// construction throw.
		/// </summary>
		protected internal void Initialize(int algorithm, int mode, SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCPParameters parameters)
		{
			// Reset before anything can throw, so a failure part-way through leaves the kind None,
			// and Destroy then frees no engine.
			contextKind = Jwc.None;
			operation = JwT.None;
			SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory factory;
			int macAlgorithm;
			int index;
			object factoryObject;
			// Symmetric engines come from a factory that only the built-in provider class can
			// create, hence the type check on FProvider, which throws 88075 for any other
			// provider.
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(algorithm))
			{
				if (!(FProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider))
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88075, "Invalid cryptographic provider");
				}
				// The factory is needed only to build the engine; the try/finally below frees it
				// whether or not engine creation succeeds.
				factory = (FProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).CreateSymmetricCryptoFactory() as SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory;
				try
				{
					// -1 means no MAC algorithm was requested. The loop stops at the first
					// parameter whose OID matches the MAC-algorithm property and reads its value
					// as an integer.
					macAlgorithm = -1;
					if (parameters != null)
					{
						for (index = 0; index < parameters.Count; index++)
						{
							if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), SBCryptoProv.__Global.SB_CTXPROP_MACALGORITHM))
							{
								macAlgorithm = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(parameters[index], 0);
								break;
							}
						}
					}
					// With a MAC algorithm found, the three-argument factory overload is used;
					// otherwise the two-argument one. In both cases the mode number is first
					// converted by P.
					if (macAlgorithm == -1)
					{
						symmetricCrypto = factory.CreateInstance(algorithm, SBCryptoProvBuiltIn.__Global.P(mode));
					}
					else
					{
						symmetricCrypto = factory.CreateInstance(algorithm, macAlgorithm, SBCryptoProvBuiltIn.__Global.P(mode));
					}
					// The kind is set as soon as the engine exists, before the key is attached, so
					// Destroy can find and free the engine from here on.
					contextKind = Jwc.Symmetric;
					symmetricCrypto.KeyMaterial = key;
				}
				finally
				{
					// FreeAndNil takes its argument by ref as object, so the factory goes through
					// an object local and is cast back to restore the now-nil value.
					factoryObject = factory;
					SBUtils.__Global.FreeAndNil(ref factoryObject);
					factory = (SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory)factoryObject;
				}
			}
			else if (SBConstants.__Global.IsPublicKeyAlgorithm(algorithm))
			{
				// The size limit is checked before any engine is created, so an oversized key
				// throws 88071 without allocating one.
				CheckPublicKeySize(key);
				// Each listed id selects exactly one built-in public-key class.
				switch (algorithm)
				{
				case 29697:
					publicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto();
					break;
				case 29698:
					publicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInDSAPublicKeyCrypto();
					break;
				case 29699:
					publicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto();
					break;
				case 29700:
					publicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto();
					break;
				case 29702:
					publicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto();
					break;
				case 29703:
					publicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInDHPublicKeyCrypto();
					break;
				case 29705:
					publicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInECDHPublicKeyCrypto();
					break;
				case 29706:
					publicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto();
					break;
				case 29707:
					publicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto();
					break;
				case 29708:
					publicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInMLDSAPublicKeyCrypto();
					break;
				case -1:
					break;
				default:
					publicKeyCrypto = null;
					break;
				}
				contextKind = Jwc.PublicKey;
				publicKeyCrypto.KeyMaterial = key;
				// Only the RSA engine takes provider options at creation:
				// AutoVerifyCreatedSignatures and HardwareCryptoUsePolicy are copied from the
				// provider's options, which are read through casts to the built-in provider and
				// options classes.
				if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
				{
					(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).AutoVerifyCreatedSignatures = ((FProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).AutoVerifyCreatedSignatures;
					(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HardwareCryptoUsePolicy = ((FProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy;
				}
			}
			else if (SBConstants.__Global.IsHashAlgorithm(algorithm))
			{
				// Plain hashes get neither parameters nor key in the constructor; their parameters
				// reach the hash function only through the SetContextProp loop at the end of
				// Initialize.
				hashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(algorithm, ((FProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, null, null);
				contextKind = Jwc.Hash;
				operation = JwT.Hash;
			}
			else if (SBConstants.__Global.IsMACAlgorithm(algorithm))
			{
				// A MAC needs a built-in MAC key; any other key class throws 88070 before a hash
				// function is made.
				if (!(key is SBCryptoProvBuiltInHash.TElBuiltInMACKey))
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
				}
				// The MAC branch passes the parameters both to the hash function's constructor
				// and, through the loop at the end of Initialize, to SetHashFunctionProp one by
				// one.
				hashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(algorithm, ((FProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, parameters, key);
				contextKind = Jwc.Hash;
				operation = JwT.Hash;
			}
			else
			{
				throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", algorithm);
			}
			// Recorded only after a branch has succeeded; an unsupported id has already thrown
			// 88081 above.
			algorithmId = algorithm;
			// Forwarding has to run after contextKind is set, because SetContextProp dispatches on
			// it. In symmetric contexts, ids that SetContextProp does not list, including the
			// MAC-algorithm entry read above, are skipped without effect; in hash contexts every
			// id goes to the hash function.
			if (parameters != null)
			{
				for (index = 0; index < parameters.Count; index++)
				{
					SetContextProp(parameters.get_OIDs(index), parameters[index]);
				}
			}
		}
		/// <summary>
		/// Symmetric contexts report the engine's key size. Public-key contexts report the key's
		/// Bits, or 0 when no key material is attached. Hash and MAC contexts report 0.
		/// </summary>
		protected internal override int GetKeySize()
		{
			int result;
			if (contextKind == Jwc.Symmetric)
			{
				result = symmetricCrypto.KeySize;
			}
			else if (contextKind == Jwc.PublicKey && publicKeyCrypto.KeyMaterial != null)
			{
				result = publicKeyCrypto.KeyMaterial.Bits;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// Key size, block size, digest size and mode are fixed by Initialize, and their setters
		/// throw 88091 unconditionally.
		/// </summary>
		protected internal override void SetKeySize(int value)
		{
			throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
		}
		/// <summary>
		/// Only symmetric contexts have a block size; any other kind throws 88092.
		/// </summary>
		protected internal override int GetBlockSize()
		{
			int result;
			if (contextKind == Jwc.Symmetric)
			{
				result = symmetricCrypto.BlockSize;
			}
			else
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			return result;
		}
		protected internal override void SetBlockSize(int value)
		{
			throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
		}
		/// <summary>
		/// Reports the digest length in bits, and only for hash and MAC contexts;
		/// EstimateOutputSize turns the same value into bytes.
		/// </summary>
		protected internal override int GetDigestSize()
		{
			int result;
			if (contextKind == Jwc.Hash)
			{
				result = SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(hashFunction.Algorithm);
			}
			else
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a hash context");
			}
			return result;
		}
		protected internal override void SetDigestSize(int value)
		{
			throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
		}
		/// <summary>
		/// Reads the mode back from the engine, converted through L, rather than keeping the
		/// constructor argument.
		/// </summary>
		protected internal override int GetMode()
		{
			int result;
			if (contextKind == Jwc.Symmetric)
			{
				result = SBCryptoProvBuiltIn.__Global.L(symmetricCrypto.Mode);
			}
			else
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			return result;
		}
		protected internal override void SetMode(int value)
		{
			throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
		}
		/// <summary>
		/// Padding lives on the symmetric engine and is converted on the way out here and on the
		/// way in by SetPadding. Other kinds throw 88092.
		/// </summary>
		protected internal override int GetPadding()
		{
			int result;
			if (contextKind == Jwc.Symmetric)
			{
				result = SBCryptoProvBuiltIn.__Global.f(symmetricCrypto.Padding);
			}
			else
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			return result;
		}
		protected internal override void SetPadding(int value)
		{
			// Unlike the key, block, digest and mode setters, padding may change after
			// construction, but only on a symmetric context.
			if (contextKind == Jwc.Symmetric)
			{
				symmetricCrypto.Padding = SBCryptoProvBuiltIn.__Global.n(value);
			}
			else
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
		}
		/// <summary>
		/// FProvider must be assigned before Initialize, which reads provider options and, for
		/// symmetric algorithms, asks the provider for a factory.
		/// </summary>
		public BuiltInCryptoContext(int algorithm, int mode, SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCustomCryptoProvider provider, SBCryptoProv.TElCPParameters parameters)
		{
			FProvider = provider;
			Initialize(algorithm, mode, key, parameters);
		}
		public BuiltInCryptoContext(byte[] algorithmOID, byte[] algorithmParams, int mode, SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCustomCryptoProvider provider, SBCryptoProv.TElCPParameters parameters)
		{
			FProvider = provider;
			int algorithm;
			// The OID is resolved to an algorithm id first; a result of 32767 is treated as
			// unsupported and throws 88081 with the OID rendered as text.
			algorithm = SBConstants.__Global.GetAlgorithmByOID(algorithmOID, true);
			if (!(algorithm == 32767))
			{
				Initialize(algorithm, mode, key, parameters);
			}
			else
			{
				throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(algorithmOID));
			}
		}
		/// <summary>
		/// Frees only the engine named by contextKind and nils its field, then lets the base class
		/// clean up; a context still in None frees nothing. Each free goes through an object local
		/// because FreeAndNil takes its argument by ref as object.
		/// </summary>
		public override void Destroy()
		{
			object instance;
			if (contextKind == Jwc.Symmetric)
			{
				instance = symmetricCrypto;
				SBUtils.__Global.FreeAndNil(ref instance);
				symmetricCrypto = (SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto)instance;
			}
			else if (contextKind == Jwc.PublicKey)
			{
				instance = publicKeyCrypto;
				SBUtils.__Global.FreeAndNil(ref instance);
				publicKeyCrypto = (SBCryptoProvBuiltInPKI.TElBuiltInPublicKeyCrypto)instance;
			}
			else if (contextKind == Jwc.Hash)
			{
				instance = hashFunction;
				SBUtils.__Global.FreeAndNil(ref instance);
				hashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)instance;
			}
			base.Destroy();
		}
		public override long EstimateOutputSize(long inputSize)
		{
			long size;
			// Symmetric input is rounded up to whole blocks. With 16-byte blocks, 20 bytes gives
			// ((20-1)/16+1)*16 = 32, and 0 bytes gives ((-1)/16+1)*16 = 16, because integer
			// division truncates toward zero.
			if (contextKind == Jwc.Symmetric)
			{
				size = ((inputSize - 1L) / symmetricCrypto.BlockSize + 1L) * symmetricCrypto.BlockSize;
				// Padding 1 and 2 are the values SetContextProp assigns for "pkcs#5" and
				// "ansix923". For those, when encrypting, one more block is reserved, so 20 bytes
				// in 16-byte blocks becomes 48 and block-aligned input still has room.
				if (operation == JwT.Encrypt && (Padding == 1 || Padding == 2))
				{
					size += symmetricCrypto.BlockSize;
				}
			}
			else
			{
				// Public-key sizing is delegated to the engine after mapping operation onto its
				// own operation enum; any operation outside the six listed cases throws 88074.
				if (contextKind == Jwc.PublicKey)
				{
					SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation publicKeyOperation;
					switch (operation)
					{
					case JwT.Encrypt:
						{
							publicKeyOperation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoEncrypt;
							break;
						}
					case JwT.Decrypt:
						{
							publicKeyOperation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoDecrypt;
							break;
						}
					case JwT.Sign:
						{
							publicKeyOperation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoSign;
							break;
						}
					case JwT.Verify:
						{
							publicKeyOperation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoVerify;
							break;
						}
					case JwT.SignDetached:
						{
							publicKeyOperation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoSignDetached;
							break;
						}
					case JwT.VerifyDetached:
						{
							publicKeyOperation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoVerifyDetached;
							break;
						}
					default:
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
						}
					}
					size = publicKeyCrypto.EstimateOutputSize(inputSize, publicKeyOperation);
				}
				else
				{
					if (contextKind == Jwc.Hash)
					{
						// Shifting the digest size in bits right by 3 gives bytes, e.g. 256 bits
						// yields 32, whatever inputSize is.
						size = SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(hashFunction.Algorithm) >> 3;
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
					}
				}
			}
			return size;
		}
		/// <summary>
		/// Only hash and MAC contexts can be cloned; other kinds throw 88093. The copy comes from
		/// the provider's HashInit with the same algorithm id and key, so its type is checked
		/// before its fields are touched, and a non-built-in result throws 88074.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext Clone(SBCryptoProv.TElCPParameters parameters = null)
		{
			SBCryptoProv.TElCustomCryptoContext clone;
			if (contextKind == Jwc.Hash)
			{
				clone = FProvider.HashInit(algorithmId, hashFunction.KeyMaterial, null, null, null);
				if (clone is BuiltInCryptoContext)
				{
					BuiltInCryptoContext cloneContext;
					cloneContext = (clone as BuiltInCryptoContext);
					object oldHash;
					// HashInit gave the new context its own hash function. That one is freed
					// first, so it is not left behind, and then replaced by the result of
					// hashFunction.Clone() from this context.
					oldHash = cloneContext.hashFunction;
					SBUtils.__Global.FreeAndNil(ref oldHash);
					cloneContext.hashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)oldHash;
					cloneContext.hashFunction = hashFunction.Clone();
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
			}
			else
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88093, "Cannot clone a context");
			}
			return clone;
		}
		/// <summary>
		/// Hash and MAC contexts hand every property, with defaultValue, to the hash function.
		/// Other contexts compare propID byte-wise against each known id in turn: a known id either
		/// yields a value or throws, and an unknown id returns defaultValue.
		/// </summary>
		public override byte[] GetContextProp(byte[] propID, byte[] defaultValue = null)
		{
			byte[] result;
			// Starts as an empty array, and that is what a matched id returns when no inner branch
			// assigns a result, such as HASH_ALGORITHM on a DSA context or HASH_FUNC_OID on a
			// symmetric one.
			result = SBUtils.__Global.EmptyArray();
			if (contextKind == Jwc.Hash)
			{
				result = hashFunction.GetHashFunctionProp(propID, defaultValue);
				return result;
			}
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))
			{
				// Passed straight to the engine only when the engine reports support for the
				// property; otherwise 88092 is thrown.
				if (contextKind == Jwc.Symmetric && symmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))
				{
					result = symmetricCrypto.GetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES, SBUtils.__Global.EmptyArray());
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RC4 context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN))
			{
				// Any symmetric engine has the counter-endianness flag, so no support check is
				// made; it is returned as a boolean buffer.
				if (contextKind == Jwc.Symmetric)
				{
					result = SBCryptoProvUtils.__Global.GetBufferFromBool(symmetricCrypto.CTRLittleEndian);
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE))
			{
				if (contextKind == Jwc.Symmetric)
				{
					// Padding values 1 and 2 map to two fixed constants, returned through
					// CloneArray. Any other value, including 0, gives an empty array, matching the
					// setter, where an empty value selects 0.
					if (Padding == 1)
					{
						result = SBBufferUtils.__Global.CloneArray(SBCryptoProvBuiltIn.__Global.J);
					}
					else
					{
						if (Padding == 2)
						{
							result = SBBufferUtils.__Global.CloneArray(SBCryptoProvBuiltIn.__Global.gml);
						}
						else
						{
							result = SBUtils.__Global.EmptyArray();
						}
					}
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
			{
				if (contextKind == Jwc.Symmetric)
				{
					// The nonce and tag size are open to modes 5, 6 and 8, and to any other mode
					// whose engine reports support for the property; all other modes throw 88076.
					if (((int)symmetricCrypto.Mode == 5 || (int)symmetricCrypto.Mode == 6 || (int)symmetricCrypto.Mode == 8) || symmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
					{
						result = SBBufferUtils.__Global.CloneArray(symmetricCrypto.Nonce);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
					}
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
			{
				if (contextKind == Jwc.Symmetric)
				{
					if (((int)symmetricCrypto.Mode == 5 || (int)symmetricCrypto.Mode == 6 || (int)symmetricCrypto.Mode == 8) || symmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
					{
						// The tag size is an integer on the engine and is returned encoded as a
						// buffer.
						result = SBCryptoProvUtils.__Global.GetBufferFromInteger(symmetricCrypto.TagSize);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
					}
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA))
			{
				if (contextKind == Jwc.Symmetric)
				{
					// Associated data is a boolean flag here. Unlike nonce and tag size, it has no
					// engine-support fallback: only modes 5, 6 and 8 qualify.
					if (((int)symmetricCrypto.Mode == 5 || (int)symmetricCrypto.Mode == 6) || (int)symmetricCrypto.Mode == 8)
					{
						result = SBCryptoProvUtils.__Global.GetBufferFromBool(symmetricCrypto.AssociatedData);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
					}
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE))
			{
				if (contextKind == Jwc.Symmetric)
				{
					// Both size properties that follow require mode 5 exactly, and any other mode
					// throws 88076.
					if ((int)symmetricCrypto.Mode == 5)
					{
						result = SBCryptoProvUtils.__Global.GetBufferFromInteger((int)symmetricCrypto.AssociatedDataSize);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
					}
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE))
			{
				if (contextKind == Jwc.Symmetric)
				{
					if ((int)symmetricCrypto.Mode == 5)
					{
						result = SBCryptoProvUtils.__Global.GetBufferFromInteger((int)symmetricCrypto.PayloadSize);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
					}
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))
			{
				// The counter is read through the engine's own property interface, and only when
				// the engine reports support for it.
				if (contextKind == Jwc.Symmetric && symmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))
				{
					result = symmetricCrypto.GetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER, SBUtils.__Global.EmptyArray());
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
			{
				if (contextKind == Jwc.Symmetric && symmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
				{
					// The three AEAD ChaCha20-Poly1305 properties need both engine support and
					// mode 7: missing support throws 88092, and the wrong mode throws 88076.
					if ((int)symmetricCrypto.Mode == 7)
					{
						result = symmetricCrypto.GetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD, SBUtils.__Global.EmptyArray());
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
					}
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
			{
				if (contextKind == Jwc.Symmetric && symmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
				{
					if ((int)symmetricCrypto.Mode == 7)
					{
						result = symmetricCrypto.GetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG, SBUtils.__Global.EmptyArray());
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
					}
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
			{
				if (contextKind == Jwc.Symmetric && symmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
				{
					if ((int)symmetricCrypto.Mode == 7)
					{
						result = symmetricCrypto.GetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE, SBUtils.__Global.EmptyArray());
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
					}
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
			{
				// Only the RSA engine has an algorithm-prefix flag; a non-RSA engine or a
				// non-public-key context throws 88092.
				if (contextKind == Jwc.PublicKey && publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
				{
					result = SBCryptoProvUtils.__Global.GetBufferFromBool((publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).UseAlgorithmPrefix);
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
			{
				if (contextKind == Jwc.PublicKey)
				{
					// Every public-key engine exposes InputIsHash, so no subclass check is needed.
					result = SBCryptoProvUtils.__Global.GetBufferFromBool(publicKeyCrypto.InputIsHash);
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a public key operation context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
			{
				if (contextKind == Jwc.PublicKey)
				{
					if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
					{
						// SSL3 RSA reports the SSL3 OID instead of a hash OID, matching how the
						// setter turns that OID into the SSL3 type. Elgamal and ECDSA report their
						// hash OID, and other public-key classes leave the empty array.
						if ((publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType == SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3)
						{
							result = (byte[])SBConstants.__Global.SB_OID_SSL3;
						}
						else
						{
							result = SBConstants.__Global.GetOIDByHashAlgorithm((publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HashAlgorithm);
						}
					}
					else
					{
						if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto)
						{
							result = SBConstants.__Global.GetOIDByHashAlgorithm((publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto).HashAlgorithm);
						}
						else
						{
							if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto)
							{
								result = SBConstants.__Global.GetOIDByHashAlgorithm((publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto).HashAlgorithm);
							}
						}
					}
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
			{
				if (contextKind == Jwc.PublicKey)
				{
					if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
					{
						// Readable only on RSA, although the setter also accepts MLDSA. Other
						// public-key classes throw 88092, and non-public-key contexts get the
						// empty array.
						result = SBBufferUtils.__Global.CloneArray((publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HashFuncOID);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
					}
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
			{
				if (contextKind == Jwc.PublicKey)
				{
					if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
					{
						// Each RSA crypto type maps to one of three scheme constants: OAEP and PSS
						// each have their own, and every other type, including PKCS1 and SSL3,
						// shares the third. SetContextProp accepts the same three.
						if ((publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType == SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP)
						{
							result = (byte[])SBCryptoProvBuiltIn.__Global.d;
						}
						else
						{
							if ((publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType == SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
							{
								result = (byte[])SBCryptoProvBuiltIn.__Global.e;
							}
							else
							{
								result = (byte[])SBCryptoProvBuiltIn.__Global.U;
							}
						}
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
					}
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE))
			{
				if (contextKind == Jwc.PublicKey)
				{
					if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
					{
						// Salt size, trailer field and MGF algorithm are RSA-only: a non-RSA
						// engine throws 88092, and a non-public-key context throws 88074.
						result = SBCryptoProvUtils.__Global.GetBufferFromInteger((publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).SaltSize);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
					}
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD))
			{
				if (contextKind == Jwc.PublicKey)
				{
					if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
					{
						result = SBCryptoProvUtils.__Global.GetBufferFromInteger((publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).TrailerField);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
					}
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM))
			{
				if (contextKind == Jwc.PublicKey)
				{
					if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
					{
						// The MGF is stored on the engine as an algorithm id and turned into an
						// OID on read.
						result = SBConstants.__Global.GetOIDByAlgorithm((publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).MGFAlgorithm);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
					}
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))
			{
				if (contextKind == Jwc.PublicKey)
				{
					if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto)
					{
						// Only the ECDSA engine carries the plain-ECDSA flag; it is returned as a
						// boolean buffer.
						result = SBCryptoProvUtils.__Global.GetBufferFromBool((publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto).PlainECDSA);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a ECDSA context");
					}
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM))
			{
				if (contextKind == Jwc.PublicKey)
				{
					if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
					{
						// The three GOST 34.10-2001 values are returned through CloneArray, while
						// the setters assign the caller's array directly.
						result = SBBufferUtils.__Global.CloneArray((publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).UKM);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
					}
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY))
			{
				if (contextKind == Jwc.PublicKey)
				{
					if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
					{
						result = SBBufferUtils.__Global.CloneArray((publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).EphemeralKey);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
					}
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC))
			{
				if (contextKind == Jwc.PublicKey)
				{
					if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
					{
						result = SBBufferUtils.__Global.CloneArray((publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).CEKMAC);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
					}
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
			}
			else
			{
				// Unknown ids return defaultValue, and so do ids that only SetContextProp handles,
				// such as the GOST 28147-89, EdDSA and MLDSA properties.
				result = defaultValue;
			}
			return result;
		}
		public override void SetContextProp(byte[] propID, byte[] value)
		{
			// Mirrors GetContextProp, but an id that matches no branch is skipped without error,
			// so Initialize can forward a whole parameter list without failing on ids this class
			// does not handle.
			if (contextKind == Jwc.Hash)
			{
				hashFunction.SetHashFunctionProp(propID, value);
				return;
			}
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))
			{
				// The keystream-skip setting goes to the engine only when the engine reports
				// support for it; otherwise 88092 is thrown.
				if (contextKind == Jwc.Symmetric && symmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))
				{
					symmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES, value);
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RC4 context");
				}
			}
			else
			{
				bool flag;
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN))
				{
					if (contextKind == Jwc.Symmetric)
					{
						// Boolean properties are decoded by GetBoolFromBuffer(value, false) before
						// being assigned.
						flag = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
						symmetricCrypto.CTRLittleEndian = flag;
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET))
				{
					// These three GOST 28147-89 settings are write-only here and need engine
					// support; GetContextProp has no branch for them.
					if (contextKind == Jwc.Symmetric && symmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET))
					{
						symmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET, value);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 28147-89 context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS))
				{
					if (contextKind == Jwc.Symmetric && symmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS))
					{
						symmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS, value);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 28147-89 context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING))
				{
					if (contextKind == Jwc.Symmetric && symmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING))
					{
						symmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING, value);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 28147-89 context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM))
				{
					// The GOST 34.10-2001 setters require that engine class and assign the array
					// as given.
					if (contextKind == Jwc.PublicKey && publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
					{
						(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).UKM = value;
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY))
				{
					if (contextKind == Jwc.PublicKey && publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
					{
						(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).EphemeralKey = value;
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC))
				{
					if (contextKind == Jwc.PublicKey && publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
					{
						(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).CEKMAC = value;
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
				{
					if (contextKind == Jwc.Symmetric)
					{
						// Same mode rule as the getter: modes 5, 6 and 8, or an engine that
						// reports support; the nonce is stored through CloneArray.
						if (((int)symmetricCrypto.Mode == 5 || (int)symmetricCrypto.Mode == 6 || (int)symmetricCrypto.Mode == 8) || symmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
						{
							symmetricCrypto.Nonce = SBBufferUtils.__Global.CloneArray(value);
						}
						else
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
						}
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
				{
					if (contextKind == Jwc.Symmetric)
					{
						if (((int)symmetricCrypto.Mode == 5 || (int)symmetricCrypto.Mode == 6 || (int)symmetricCrypto.Mode == 8) || symmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
						{
							// The tag size is decoded by GetIntegerPropFromBuffer(value, 0) and
							// assigned to the engine.
							symmetricCrypto.TagSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
						}
						else
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
						}
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA))
				{
					if (contextKind == Jwc.Symmetric)
					{
						if (((int)symmetricCrypto.Mode == 5 || (int)symmetricCrypto.Mode == 6) || (int)symmetricCrypto.Mode == 8)
						{
							// Same rule as the getter: only modes 5, 6 and 8, with no
							// engine-support fallback.
							symmetricCrypto.AssociatedData = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
						}
						else
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
						}
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE))
				{
					if (contextKind == Jwc.Symmetric)
					{
						if ((int)symmetricCrypto.Mode == 5)
						{
							// Both sizes are decoded as integers and accepted only in mode 5.
							symmetricCrypto.AssociatedDataSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
						}
						else
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
						}
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE))
				{
					if (contextKind == Jwc.Symmetric)
					{
						if ((int)symmetricCrypto.Mode == 5)
						{
							symmetricCrypto.PayloadSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
						}
						else
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
						}
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE))
				{
					if (contextKind == Jwc.Symmetric)
					{
						// Values are compared as bytes against the encoded strings: "pkcs#5"
						// selects 1 and "ansix923" selects 2. A null or empty value selects 0, and
						// anything else throws 88082 with the value rendered as text.
						if (SBBufferUtils.__Global.CompareContent(value, SBUtils.__Global.BytesOfString("pkcs#5")))
						{
							Padding = 1;
						}
						else
						{
							if (SBBufferUtils.__Global.CompareContent(value, SBUtils.__Global.BytesOfString("ansix923")))
							{
								Padding = 2;
							}
							else
							{
								int length;
								// A null value counts as length 0, so it resets padding instead of
								// throwing.
								if (value != null)
								{
									length = value.Length;
								}
								else
								{
									length = 0;
								}
								if (length == 0)
								{
									Padding = 0;
								}
								else
								{
									throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88082, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(value));
								}
							}
						}
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))
				{
					// The counter is written through the engine's own property interface, and only
					// when the engine reports support for it.
					if (contextKind == Jwc.Symmetric && symmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))
					{
						symmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER, value);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
				{
					if (contextKind == Jwc.Symmetric && symmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
					{
						// AAD and POLY1305MODE are accepted only in mode 7, after the support
						// check.
						if ((int)symmetricCrypto.Mode == 7)
						{
							symmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD, value);
						}
						else
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
						}
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
				{
					// Setting the tag needs engine support but, unlike AAD and POLY1305MODE, does
					// not check for mode 7.
					if (contextKind == Jwc.Symmetric && symmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
					{
						symmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG, value);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
				{
					if (contextKind == Jwc.Symmetric && symmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
					{
						if ((int)symmetricCrypto.Mode == 7)
						{
							symmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE, value);
						}
						else
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
						}
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
				{
					if (contextKind == Jwc.PublicKey && publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
					{
						// Only an RSA engine takes the prefix flag; anything else throws 88092.
						flag = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
						(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).UseAlgorithmPrefix = flag;
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
				{
					if (contextKind == Jwc.PublicKey)
					{
						// Every public-key engine accepts InputIsHash; non-public-key contexts
						// throw 88092.
						flag = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
						publicKeyCrypto.InputIsHash = flag;
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a public key operation context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
				{
					// For RSA, the SSL3 OID selects the SSL3 type. Any other OID switches the type
					// to PKCS1 and sets the hash, which overwrites an OAEP or PSS scheme chosen
					// earlier, so in a parameter list ALGORITHM_SCHEME must come after
					// HASH_ALGORITHM. Elgamal, ECDSA, GOST94, GOST2001 and MLDSA take only the
					// hash. Other public-key classes and non-public-key contexts leave the value
					// unused without error.
					if (contextKind == Jwc.PublicKey)
					{
						if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
						{
							if (SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_SSL3))
							{
								(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3;
							}
							else
							{
								(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
								(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
							}
						}
						else
						{
							if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto)
							{
								(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
							}
							else
							{
								if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto)
								{
									(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
								}
								else
								{
									if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto)
									{
										(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
									}
									else
									{
										if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
										{
											(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
										}
										else
										{
											if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInMLDSAPublicKeyCrypto)
											{
												(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInMLDSAPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
											}
										}
									}
								}
							}
						}
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
				{
					// RSA and MLDSA store the OID. Other public-key classes throw 88092 with a
					// message naming RSA, and non-public-key contexts leave the value unused.
					if (contextKind == Jwc.PublicKey)
					{
						if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
						{
							(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HashFuncOID = value;
						}
						else
						{
							if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInMLDSAPublicKeyCrypto)
							{
								(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInMLDSAPublicKeyCrypto).HashFuncOID = value;
							}
							else
							{
								throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
							}
						}
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
				{
					if (contextKind == Jwc.PublicKey)
					{
						// Only the three scheme constants the getter returns are accepted, each
						// mapped to one RSA crypto type; any other value throws 88082. A later
						// non-SSL3 HASH_ALGORITHM resets the type to PKCS1.
						if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
						{
							if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltIn.__Global.U))
							{
								(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
							}
							else
							{
								if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltIn.__Global.d))
								{
									(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP;
								}
								else
								{
									if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltIn.__Global.e))
									{
										(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS;
									}
									else
									{
										throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88082, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(value));
									}
								}
							}
						}
						else
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a RSA context");
						}
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE))
				{
					if (contextKind == Jwc.PublicKey)
					{
						// Salt size and trailer field are decoded by
						// GetIntegerPropFromBuffer(value, 0). These RSA-only setters throw 88074
						// both for the wrong engine and for the wrong kind, whereas the getters
						// use 88092 for the wrong engine.
						if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
						{
							(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).SaltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
						}
						else
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a RSA context");
						}
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD))
				{
					if (contextKind == Jwc.PublicKey)
					{
						if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
						{
							(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).TrailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
						}
						else
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a RSA context");
						}
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM))
				{
					if (contextKind == Jwc.PublicKey)
					{
						// The OID is resolved with GetAlgorithmByOID(value, false), while the OID
						// constructor passes true; the resulting id is assigned to the engine.
						if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
						{
							(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).MGFAlgorithm = SBConstants.__Global.GetAlgorithmByOID(value, false);
						}
						else
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a RSA context");
						}
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))
				{
					// This property and the EdDSA and MLDSA ones below test only the engine's
					// class, not contextKind. Initialize leaves publicKeyCrypto unset in a
					// symmetric context, so there the class test fails and 88074 is thrown.
					if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto)
					{
						(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto).PlainECDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a ECDSA context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_EDDSA_HASHED_EDDSA))
				{
					// Both EdDSA properties require the EdDSA engine: the hashed-EdDSA flag is
					// decoded as a boolean, and the context data is assigned as given.
					if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto)
					{
						(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto).HashEdDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a EdDSA context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_EDDSA_CONTEXT))
				{
					if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto)
					{
						(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto).ContextData = value;
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a EdDSA context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_MLDSA_HASH_MLDSA))
				{
					// Both MLDSA properties require the MLDSA engine: the hash flag is decoded as
					// a boolean, and the context data is assigned as given.
					if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInMLDSAPublicKeyCrypto)
					{
						(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInMLDSAPublicKeyCrypto).HashMLDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a MLDSA context");
					}
				}
				else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_MLDSA_CONTEXT))
				{
					if (publicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInMLDSAPublicKeyCrypto)
					{
						(publicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInMLDSAPublicKeyCrypto).ContextData = value;
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a MLDSA context");
					}
				}
			}
		}
	}
}
