/*
 * Wraps one built-in cryptographic operation behind the provider's common context interface. A
 * context is a symmetric cipher, a public-key scheme, or a hash or MAC function, and the kind is
 * fixed when the constructor calls Init. Init builds the one matching engine object, records the
 * kind in FContextKind and the algorithm in FAlgorithm, and then feeds every supplied parameter
 * through SetContextProp. Most later calls check FContextKind and either forward to the live
 * engine or throw a provider error. Property reads and writes go through GetContextProp and
 * SetContextProp, keyed by property identifier buffers. Destroy frees only the engine that matches
 * the recorded kind.
 */
using System;
using System.Windows.Forms;
namespace sbx240J
{
		/// <summary>
		/// Only one of FSymmetricCrypto, FPublicKeyCrypto and FHashFunction is filled in for a
		/// given instance, and FContextKind says which one. Code that reads an engine field should
		/// test the kind first, as the getters and Destroy do.
		/// </summary>
		internal sealed class TElBuiltInCryptoContext : SBCryptoProv.TElCustomCryptoContext
	{
		/// <summary>
		/// Starts as ckNone in Init and is set only once an engine object exists. Every getter,
		/// EstimateOutputSize, the property methods and Destroy branch on this value, so it must
		/// agree with whichever engine field is filled in.
		/// </summary>
		protected internal TSBBuiltInContextKind FContextKind;
		/// <summary>
		/// Filled in for both plain hash and MAC algorithms; both kinds are recorded as ckHash, so
		/// later code does not tell them apart.
		/// </summary>
		protected internal SBCryptoProvBuiltInHash.TElBuiltInHashFunction FHashFunction;
		/// <summary>
		/// Created through a factory in Init. Its key, block size, mode, padding and AEAD settings
		/// are read and written through this context.
		/// </summary>
		protected internal SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto FSymmetricCrypto;
		/// <summary>
		/// Holds one of the concrete public-key classes picked by the algorithm switch in Init.
		/// Several properties test its runtime type to decide whether they apply.
		/// </summary>
		protected internal SBCryptoProvBuiltInPKI.TElBuiltInPublicKeyCrypto FPublicKeyCrypto;
		protected internal byte[] FData;
		/// <summary>
		/// Keeps the identifier passed to Init after the branch for that algorithm succeeds. Clone
		/// passes it back to the provider to build a matching hash context.
		/// </summary>
		protected internal int FAlgorithm;
		/// <summary>
		/// Init sets this to coHash for hash and MAC contexts and to coNone otherwise.
		/// EstimateOutputSize reads it to choose between the encrypt, decrypt, sign and verify size
		/// rules.
		/// </summary>
		protected internal TSBBuiltInContextOperation FOperation;
		/// <summary>
		/// Rejects a public key whose size is above the provider's MaxPublicKeySize option. A limit
		/// of zero or less turns the check off. For example, with a limit of 4096 an 8192-bit key
		/// throws and a 2048-bit key passes. When no provider is attached, no check is made.
		/// </summary>
		protected internal void CheckPublicKeySize(SBCryptoProv.TElCustomCryptoKey key)
		{
			{
				if (this.FProvider != null)
				{
					// The limit is tested first, so with the default of zero the key's Bits is
					// never compared.
					if (this.FProvider.Options.MaxPublicKeySize > 0  && key.Bits > this.FProvider.Options.MaxPublicKeySize)
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
				}
			}
			return;
		}
		
		/// <summary>
		/// Returns the identifier stored by Init. Before Init finishes, this is the field's default
		/// of 0.
		/// </summary>
		protected internal override int GetAlgorithm()
		{
			int result = 0;
			result = this.FAlgorithm;
			return result;
		}
		
		protected internal override int GetAlgorithmClass()
		{
			int result = 0;
			// Asks the provider to classify the stored algorithm, so this needs a provider to be
			// attached.
			result = this.FProvider.GetAlgorithmClass(this.FAlgorithm);
			return result;
		}
		
		/// <summary>
		/// Builds the engine for the algorithm family and then applies the parameters. The
		/// symmetric, public-key, hash and MAC families are tested in that order, and any other
		/// identifier throws an unsupported-algorithm error. FAlgorithm is written only after an
		/// engine has been built, and the parameters are applied after that, because SetContextProp
		/// dispatches on FContextKind and would not reach the new engine otherwise.
		/// </summary>
		protected internal void Init(int algorithm, int mode, SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCPParameters parameters)
		{
			TElBuiltInCryptoContext self = this;
			// Resets the kind and operation so that a failure partway through leaves the context
			// marked as having no engine.
			this.FContextKind = TSBBuiltInContextKind.ckNone;
			this.FOperation = TSBBuiltInContextOperation.coNone;
			SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory factory;
			int macAlgorithm, lastIndex, index;
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(algorithm))
			{
				// Only the built-in provider can supply the factory used below, so any other
				// provider type is refused before the cast.
				if (!(this.FProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider))
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88075, "Invalid cryptographic provider");
				// The factory is needed only to build the cipher object. The finally block below
				// releases it whether or not creation succeeds.
				factory = (this.FProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).CreateSymmetricCryptoFactory() as SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory;
				try
				{
					// A value of -1 means no MAC algorithm was requested, which selects the
					// factory overload without one.
					macAlgorithm = -1;
					if (parameters != null)
					{
						// Scans for the MAC algorithm property and stops at the first match, so a
						// later duplicate is ignored here. The lastIndex++ together with the loop
						// test covers indexes 0 to Count-1. When Count is 0 the guard skips the
						// loop.
						lastIndex = parameters.Count - 1;
						index = 0;
						if (index <= lastIndex)
						{
							lastIndex++;
							do
							{
								if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), SBCryptoProv.__Global.SB_CTXPROP_MACALGORITHM))
								{
									// Reads the property value as an integer with 0 as the
									// fallback, so an unreadable value asks the factory for
									// algorithm 0 instead of keeping -1.
									macAlgorithm = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(parameters[index], 0);
									break;
								}
								index++;
							} while (index != lastIndex);
						}
					}
					// The mode is passed to the factory only after conversion through Cg. GetMode
					// converts it back through Cb.
					if (macAlgorithm == -1)
						this.FSymmetricCrypto = factory.CreateInstance(algorithm, SBCryptoProvBuiltIn.__Global.Cg(mode));
					else
						this.FSymmetricCrypto = factory.CreateInstance(algorithm, macAlgorithm, SBCryptoProvBuiltIn.__Global.Cg(mode));
					// The kind is set before the key is attached, so if KeyMaterial throws, the
					// context is already marked symmetric and Destroy will free the cipher.
					this.FContextKind = TSBBuiltInContextKind.ckSymmetric;
					this.FSymmetricCrypto.KeyMaterial = key;
				}
				finally
				{
					// FreeAndNil works on an object reference, so the factory goes through a
					// temporary and is then written back as null.
					object obj = factory;
					SBUtils.__Global.FreeAndNil(ref obj);
					factory = (SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory)obj;
				}
			}
			else
			if (SBConstants.__Global.IsPublicKeyAlgorithm(algorithm))
			{
				// The size limit is checked before any public-key object is built, so an oversized
				// key fails without allocating one.
				self.CheckPublicKeySize(key);
				// Maps each supported public-key identifier to its built-in implementation class.
				// The family check above has already run, so only public-key identifiers reach
				// this switch.
				switch (algorithm)
				{
					case 29697: 
						this.FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto();
						break;
					
					case 29698: 
						this.FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInDSAPublicKeyCrypto();
						break;
					
					case 29699: 
						this.FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto();
						break;
					
					case 29703: 
						this.FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInDHPublicKeyCrypto();
						break;
					
					case 29702: 
						this.FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto();
						break;
					
					case 29705: 
						this.FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInECDHPublicKeyCrypto();
						break;
					
					case 29707: 
						this.FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto();
						break;
					
					case 29700: 
						this.FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto();
						break;
					
					case 29706: 
						this.FPublicKeyCrypto = new SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto();
						break;
					
					case -1: 
						break;
					
					default: 
						this.FPublicKeyCrypto = null;
						break;
					
				}
				// The kind is recorded before the key is attached. SetContextProp and Destroy then
				// treat the object as a public-key engine.
				this.FContextKind = TSBBuiltInContextKind.ckPublicKey;
				this.FPublicKeyCrypto.KeyMaterial = key;
				// Only the RSA engine gets the provider-wide signature self-check and hardware
				// policy options. These casts assume the provider is the built-in type, which the
				// public-key branch does not check the way the symmetric branch does.
				if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
				{
					(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).AutoVerifyCreatedSignatures = ((this.FProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).AutoVerifyCreatedSignatures;
					(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HardwareCryptoUsePolicy = ((this.FProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy;
				}
			}
			else
			if (SBConstants.__Global.IsHashAlgorithm(algorithm))
			{
				// For a plain hash the engine is built without parameters or key. The caller's
				// parameters still reach it afterwards, one by one, through SetContextProp and
				// then SetHashFunctionProp.
				this.FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(algorithm, ((this.FProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, (SBCryptoProv.TElCPParameters)null, (SBCryptoProv.TElCustomCryptoKey)null);
				this.FContextKind = TSBBuiltInContextKind.ckHash;
				// Hash contexts have only one operation, so it is fixed here. EstimateOutputSize
				// does not need it to be set later.
				this.FOperation = TSBBuiltInContextOperation.coHash;
			}
			else
			if (SBConstants.__Global.IsMACAlgorithm(algorithm))
			{
				// A MAC needs the dedicated MAC key class. Any other key, including null, is
				// rejected before the hash engine is built.
				if (!(key is SBCryptoProvBuiltInHash.TElBuiltInMACKey))
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
				// Unlike the plain hash case, a MAC engine receives the parameters and key at
				// construction. The loop below then passes each parameter to it a second time
				// through SetHashFunctionProp.
				this.FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(algorithm, ((this.FProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, parameters, key);
				this.FContextKind = TSBBuiltInContextKind.ckHash;
				this.FOperation = TSBBuiltInContextOperation.coHash;
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", algorithm);
			// Recorded only after a family branch succeeded; an unsupported identifier throws
			// before reaching this point.
			this.FAlgorithm = algorithm;
			// Applies every parameter in list order through SetContextProp, including the MAC
			// algorithm entry already used above. Order matters for RSA: setting a hash algorithm
			// switches the scheme back to PKCS1, so a scheme parameter must follow the hash
			// parameter to take effect. Identifiers the setter does not recognise are dropped
			// without error.
			if (parameters != null)
			{
				lastIndex = parameters.Count - 1;
				index = 0;
				if (index <= lastIndex)
				{
					lastIndex++;
					do
					{
						this.SetContextProp(parameters.get_OIDs(index), parameters[index]);
						index++;
					} while (index != lastIndex);
				}
			}
			return;
		}
		
		/// <summary>
		/// Symmetric contexts report the cipher's key size. Public-key contexts report the key's
		/// bit length, or 0 if no key material is attached. Hash contexts and uninitialised
		/// contexts report 0.
		/// </summary>
		protected internal override int GetKeySize()
		{
			int result = 0;
			if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
				result = this.FSymmetricCrypto.KeySize;
			else
			if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey  && this.FPublicKeyCrypto.KeyMaterial != null)
				result = this.FPublicKeyCrypto.KeyMaterial.Bits;
			else
				result = 0;
			return result;
		}
		
		/// <summary>
		/// Key size follows from the key material, so setting it always throws.
		/// </summary>
		protected internal override void SetKeySize(int value)
		{
			throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
		}
		
		/// <summary>
		/// Block size exists only for symmetric ciphers. Any other kind throws rather than
		/// returning 0.
		/// </summary>
		protected internal override int GetBlockSize()
		{
			int result = 0;
			if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
				result = this.FSymmetricCrypto.BlockSize;
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			return result;
		}
		
		protected internal override void SetBlockSize(int value)
		{
			// The block size is fixed by the cipher chosen in Init.
			throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
		}
		
		/// <summary>
		/// Returns the digest length in bits, not bytes. EstimateOutputSize uses the same value
		/// shifted right by 3 to get bytes, so 256 bits becomes 32 bytes.
		/// </summary>
		protected internal override int GetDigestSize()
		{
			int result = 0;
			if (this.FContextKind == TSBBuiltInContextKind.ckHash)
				result = SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(this.FHashFunction.Algorithm);
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a hash context");
			return result;
		}
		
		protected internal override void SetDigestSize(int value)
		{
			// The digest size is fixed by the hash algorithm.
			throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
		}
		
		/// <summary>
		/// Converts the engine's internal mode back through Cb, the reverse of the Cg conversion
		/// done in Init.
		/// </summary>
		protected internal override int GetMode()
		{
			int result = 0;
			if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
				result = SBCryptoProvBuiltIn.__Global.Cb(this.FSymmetricCrypto.Mode);
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			return result;
		}
		
		protected internal override void SetMode(int value)
		{
			// The mode can be chosen only through the mode argument to the constructor.
			throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
		}
		
		/// <summary>
		/// Converts the engine's padding through CP. The values 1 and 2 are the ones SetContextProp
		/// assigns for the "pkcs#5" and "ansix923" names, and 0 is used for no padding.
		/// </summary>
		protected internal override int GetPadding()
		{
			int result = 0;
			if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
				result = SBCryptoProvBuiltIn.__Global.CP(this.FSymmetricCrypto.Padding);
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			return result;
		}
		
		/// <summary>
		/// Padding is the one writable setting here and applies only to symmetric contexts. The
		/// value is converted through CN before it reaches the engine.
		/// </summary>
		protected internal override void SetPadding(int value)
		{
			if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
				this.FSymmetricCrypto.Padding = SBCryptoProvBuiltIn.__Global.CN(value);
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
		}
		
		/// <summary>
		/// Creates a cryptographic context
		/// </summary>
		public TElBuiltInCryptoContext(int algorithm, int mode, SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCustomCryptoProvider provider, SBCryptoProv.TElCPParameters parameters)
		{
			// The provider must be stored before Init runs, because Init reads its type, factory
			// and options.
			TElBuiltInCryptoContext self = this;
			this.FProvider = provider;
			self.Init(algorithm, mode, key, parameters);
		}
		
		/// <summary>
		/// Accepts the algorithm as an object identifier and resolves it to the numeric form before
		/// running the same Init as the other constructor.
		/// </summary>
		public TElBuiltInCryptoContext(byte[]  algOID, byte[]  algParams, int mode, SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCustomCryptoProvider provider, SBCryptoProv.TElCPParameters parameters)
		{
			TElBuiltInCryptoContext self = this;
			this.FProvider = provider;
			// The lookup result is checked against 32767, which the next line treats as an
			// identifier with no matching algorithm.
			int algorithm = SBConstants.__Global.GetAlgorithmByOID(algOID, true);
			if (algorithm != 32767)
			{
				self.Init(algorithm, mode, key, parameters);
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(algOID));
		}
		
		/// <summary>
		/// Frees only the engine named by FContextKind, so a context still marked ckNone frees none
		/// of the three engines. The base class's Destroy runs last, after the engine is gone.
		/// </summary>
		public override void Destroy()
		{
			object obj;
			if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
			{
				obj = this.FSymmetricCrypto;
				SBUtils.__Global.FreeAndNil(ref obj);
				this.FSymmetricCrypto = (SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto)obj;
			}
			else
			if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey)
			{
				obj = this.FPublicKeyCrypto;
				SBUtils.__Global.FreeAndNil(ref obj);
				this.FPublicKeyCrypto = (SBCryptoProvBuiltInPKI.TElBuiltInPublicKeyCrypto)obj;
			}
			else
			if (this.FContextKind == TSBBuiltInContextKind.ckHash)
			{
				obj = this.FHashFunction;
				SBUtils.__Global.FreeAndNil(ref obj);
				this.FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)obj;
			}
			base.Destroy();
		}
		
		/// <summary>
		/// Predicts how many bytes the current operation will output for inputSize bytes of input.
		/// Symmetric sizes are worked out here, public-key sizes are asked of the engine, and hash
		/// sizes are the digest length.
		/// </summary>
		public override long EstimateOutputSize(long inputSize)
		{
			TElBuiltInCryptoContext self = this;
			long outputSize;
			if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
			{
				// Rounds the input up to a whole number of blocks. With a 16-byte block, 20 bytes
				// gives (19 / 16 + 1) * 16 = 32, and exactly 16 gives (15 / 16 + 1) * 16 = 16.
				// With an input of 0, the integer division truncates -1 / 16 to 0, so the result
				// is one full block.
				outputSize = ((inputSize - 1) / this.FSymmetricCrypto.BlockSize + 1) * this.FSymmetricCrypto.BlockSize;
				// Encrypting with either padding scheme (1 or 2) adds a whole extra block, so 16
				// bytes of input with a 16-byte block is estimated at 32. Decryption and unpadded
				// encryption keep the rounded figure.
				if (this.FOperation == TSBBuiltInContextOperation.coEncrypt  && (self.Padding == 1 || self.Padding == 2))
					outputSize += this.FSymmetricCrypto.BlockSize;
			}
			else
			if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey)
			{
				SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation operation;
				// Converts the context operation to the engine's own enumeration. Public-key
				// contexts leave Init as coNone, which falls to the default branch and throws
				// until an operation has been set.
				switch (this.FOperation)
				{
					case TSBBuiltInContextOperation.coEncrypt:
						operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoEncrypt;
						break;
					
					case TSBBuiltInContextOperation.coDecrypt:
						operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoDecrypt;
						break;
					
					case TSBBuiltInContextOperation.coSign:
						operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoSign;
						break;
					
					case TSBBuiltInContextOperation.coVerify:
						operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoVerify;
						break;
					
					case TSBBuiltInContextOperation.coSignDetached:
						operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoSignDetached;
						break;
					
					case TSBBuiltInContextOperation.coVerifyDetached:
						operation = SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.pkoVerifyDetached;
						break;
					
					default: 
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
					
				}
				// The size rules for each scheme stay inside the public-key engine; this method
				// only passes the operation across.
				outputSize = this.FPublicKeyCrypto.EstimateOutputSize(inputSize, operation);
			}
			else
			if (this.FContextKind == TSBBuiltInContextKind.ckHash)
				outputSize = SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(this.FHashFunction.Algorithm) >> 3;
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			return outputSize;
		}
		
		/// <summary>
		/// Only hash contexts can be cloned. The provider builds a new hash context for the same
		/// algorithm and key. That context's freshly built hash engine is then freed and replaced
		/// with a clone of this context's engine.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext Clone(SBCryptoProv.TElCPParameters parameters = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (this.FContextKind == TSBBuiltInContextKind.ckHash)
			{
				// Going through the provider's HashInit gives the new context the same provider
				// and initial settings. Its own parameters and progress callback are left null.
				result = this.FProvider.HashInit(this.FAlgorithm, this.FHashFunction.KeyMaterial, (SBCryptoProv.TElCPParameters)null, (SBTypes.TSBProgressFunc)null, null);
				if (result is TElBuiltInCryptoContext)
				{
					TElBuiltInCryptoContext context = result as TElBuiltInCryptoContext;
					// The replacement engine must be a built-in one, because only then can its
					// FHashFunction field be swapped. Any other context type throws instead.
					object obj = context.FHashFunction;
					SBUtils.__Global.FreeAndNil(ref obj);
					context.FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)obj;
					// The new context now has its own engine object taken from this one's Clone,
					// separate from this context's FHashFunction.
					context.FHashFunction = this.FHashFunction.Clone();
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88093, "Cannot clone a context");
			return result;
		}
		
		/// <summary>
		/// Reads a context property by identifier. Hash contexts pass every identifier to the hash
		/// engine. The other kinds are matched against a fixed chain of identifiers, each of which
		/// checks the context kind and, where it applies, the engine's mode or class. An identifier
		/// that is not in the chain returns defaultValue.
		/// </summary>
		public override byte[]  GetContextProp(byte[]  propID, byte[]  defaultValue = null)
		{
			TElBuiltInCryptoContext self = this;
			// Starts as an empty buffer. A few branches, such as the hash-algorithm lookup for a
			// context that is not public-key, leave it unchanged and return it instead of
			// defaultValue.
			byte[]  value = SBUtils.__Global.EmptyArray< System.Byte >();
			// The hash engine decides for itself how to handle an identifier it does not know,
			// including whether to return defaultValue.
			if (this.FContextKind == TSBBuiltInContextKind.ckHash)
			{
				value = this.FHashFunction.GetHashFunctionProp(propID, defaultValue);
				return value;
			}
			// Keystream skipping is read from the engine, and only when the cipher reports support
			// for it through SupportsContextProp.
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))
			{
				if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric && this.FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))
					value = this.FSymmetricCrypto.GetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES, SBUtils.__Global.EmptyArray< System.Byte >());
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RC4 context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN))
			{
				// The flag is returned as a bool buffer built by GetBufferFromBool; the setter
				// reads it back with GetBoolFromBuffer.
				if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
					value = SBCryptoProvUtils.__Global.GetBufferFromBool(this.FSymmetricCrypto.CTRLittleEndian);
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE))
			{
				if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
				{
					// Padding values other than 1 and 2 give an empty buffer, which the setter
					// maps back to Padding 0, so reading and writing this property returns the
					// same setting.
					if (self.Padding == 1)
						value = SBBufferUtils.__Global.CloneArray< System.Byte >(SBCryptoProvBuiltIn.__Global.T);
					else
					if (self.Padding == 2)
						value = SBBufferUtils.__Global.CloneArray< System.Byte >(SBCryptoProvBuiltIn.__Global.e);
					else
						value = SBUtils.__Global.EmptyArray< System.Byte >();
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
			{
				if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
				{
					// The nonce can be read in CCM, GCM or ACPKM_GCM mode, or from any cipher that
					// reports support for the nonce property.
					if (this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smCCM  || this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smGCM  || this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smACPKM_GCM  || this.FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
						value = SBBufferUtils.__Global.CloneArray< System.Byte >(this.FSymmetricCrypto.Nonce);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
			{
				if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
				{
					// Tag size follows the same mode rule as the nonce and is returned as an
					// integer buffer.
					if (this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smCCM  || this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smGCM  || this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smACPKM_GCM  || this.FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
						value = SBCryptoProvUtils.__Global.GetBufferFromInteger(this.FSymmetricCrypto.TagSize);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA))
			{
				if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
				{
					// Unlike the nonce and tag size, the associated-data flag has no
					// SupportsContextProp fallback. Only the three listed modes allow it.
					if (this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smCCM  || this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smGCM  || this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smACPKM_GCM)
						value = SBCryptoProvUtils.__Global.GetBufferFromBool(this.FSymmetricCrypto.AssociatedData);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE))
			{
				if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
				{
					// CCM needs its associated-data and payload lengths in advance, so these two
					// sizes exist only in smCCM. The stored sizes are narrowed to int before
					// conversion.
					if (this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smCCM)
						value = SBCryptoProvUtils.__Global.GetBufferFromInteger((int)this.FSymmetricCrypto.AssociatedDataSize);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE))
			{
				if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
				{
					if (this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smCCM)
						value = SBCryptoProvUtils.__Global.GetBufferFromInteger((int)this.FSymmetricCrypto.PayloadSize);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))
			{
				// The counter is read only when the cipher reports support for it. The identifier
				// is passed to the engine unchanged.
				if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric && this.FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))
					value = this.FSymmetricCrypto.GetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER, SBUtils.__Global.EmptyArray< System.Byte >());
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
			{
				if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric && this.FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
				{
					// The AEAD additional data, tag and Poly1305 mode all need both property
					// support and smChaCha20Poly1305 mode. A supporting cipher in another mode
					// throws the mode error instead of the context error.
					if (this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smChaCha20Poly1305)
						value = this.FSymmetricCrypto.GetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD, SBUtils.__Global.EmptyArray< System.Byte >());
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
			{
				if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric && this.FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
				{
					if (this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smChaCha20Poly1305)
						value = this.FSymmetricCrypto.GetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG, SBUtils.__Global.EmptyArray< System.Byte >());
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
			{
				if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric && this.FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
				{
					if (this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smChaCha20Poly1305)
						value = this.FSymmetricCrypto.GetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE, SBUtils.__Global.EmptyArray< System.Byte >());
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
			{
				// The algorithm-prefix flag exists only on the RSA engine. Any other public-key
				// class throws.
				if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey  && this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
					value = SBCryptoProvUtils.__Global.GetBufferFromBool((this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).UseAlgorithmPrefix);
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
			{
				// Any public-key engine can report whether it treats its input as an already
				// computed hash.
				if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey)
					value = SBCryptoProvUtils.__Global.GetBufferFromBool(this.FPublicKeyCrypto.InputIsHash);
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a public key operation context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
			{
				// RSA, ElGamal and ECDSA report their hash algorithm as an OID. Other public-key
				// classes return the initial empty buffer. A non-public-key context does the same,
				// without throwing.
				if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey)
				{
					if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
					{
						// An RSA engine in SSL3 mode reports the SSL3 OID instead of a hash
						// algorithm, matching how the setter switches to SSL3 when it receives
						// that OID.
						if ((this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType == SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3)
							value = (byte[])SBConstants.__Global.SB_OID_SSL3;
						else
							value = SBConstants.__Global.GetOIDByHashAlgorithm((this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HashAlgorithm);
					}
					else
					if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto)
						value = SBConstants.__Global.GetOIDByHashAlgorithm((this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto).HashAlgorithm);
					else
					if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto)
						value = SBConstants.__Global.GetOIDByHashAlgorithm((this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto).HashAlgorithm);
				}
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
			{
				// The hash function OID is stored only on the RSA engine. A public-key context of
				// any other class throws, and a context of another kind returns the empty buffer.
				if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey)
				{
					if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
						value = SBBufferUtils.__Global.CloneArray< System.Byte >((this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HashFuncOID);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
				}
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
			{
				// Returns one of the three scheme buffers g, M or F that SetContextProp accepts.
				// Any RSA crypto type other than OAEP or PSS reports g, the same value as PKCS1.
				if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey)
				{
					if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
					{
						if ((this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType == SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1)
							value = (byte[])SBCryptoProvBuiltIn.__Global.g;
						else
						if ((this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType == SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP)
							value = (byte[])SBCryptoProvBuiltIn.__Global.M;
						else
						if ((this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType == SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
							value = (byte[])SBCryptoProvBuiltIn.__Global.F;
						else
							value = (byte[])SBCryptoProvBuiltIn.__Global.g;
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE))
			{
				// Salt size, trailer field and MGF algorithm are RSA-only settings. Every branch
				// checks the context kind first and then the engine class, with a separate error
				// for each case.
				if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey)
				{
					if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
						value = SBCryptoProvUtils.__Global.GetBufferFromInteger((this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).SaltSize);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD))
			{
				if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey)
				{
					if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
						value = SBCryptoProvUtils.__Global.GetBufferFromInteger((this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).TrailerField);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM))
			{
				if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey)
				{
					if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
						value = SBConstants.__Global.GetOIDByAlgorithm((this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).MGFAlgorithm);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))
			{
				// The plain-ECDSA flag exists only on the ECDSA engine class.
				if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey)
				{
					if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto)
						value = SBCryptoProvUtils.__Global.GetBufferFromBool((this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto).PlainECDSA);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a ECDSA context");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM))
			{
				// The three GOST 34.10-2001 values, UKM, ephemeral key and CEK MAC, are returned
				// through CloneArray and only for that engine class.
				if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey)
				{
					if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
						value = SBBufferUtils.__Global.CloneArray< System.Byte >((this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).UKM);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY))
			{
				if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey)
				{
					if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
						value = SBBufferUtils.__Global.CloneArray< System.Byte >((this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).EphemeralKey);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC))
			{
				if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey)
				{
					if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
						value = SBBufferUtils.__Global.CloneArray< System.Byte >((this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).CEKMAC);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else
				value = defaultValue;
			// Every branch either throws or assigns value before reaching this point.
			return value;
		}
		
		/// <summary>
		/// Writes a context property by identifier. Hash contexts pass everything to the hash
		/// engine. Other kinds go through the same checks as GetContextProp, plus write-only GOST
		/// 28147-89 and EdDSA identifiers. An unknown identifier is ignored without error, which is
		/// what lets Init pass every parameter through here.
		/// </summary>
		public override void SetContextProp(byte[]  propID, byte[]  value)
		{
			TElBuiltInCryptoContext self = this;
			// Returns right after passing the identifier to the hash engine, so none of the cipher
			// or public-key branches below can run for a hash context.
			if (this.FContextKind == TSBBuiltInContextKind.ckHash)
			{
				this.FHashFunction.SetHashFunctionProp(propID, value);
				return ;
			}
			// Keystream skipping is written only when the cipher reports support for it; otherwise
			// the call throws.
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))
			{
				if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric && this.FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))
					this.FSymmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES, value);
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RC4 context");
			}
			else
			{
				bool flag;
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN))
				{
					if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
					{
						// A value that cannot be read as a bool gives false, so an empty buffer
						// turns little-endian counter handling off.
						flag = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
						this.FSymmetricCrypto.CTRLittleEndian = flag;
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET))
				{
					// The three GOST 28147-89 settings are passed to the cipher unchanged, and
					// only when the cipher reports support for each one. There is no matching read
					// branch for them in GetContextProp.
					if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric && this.FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET))
						this.FSymmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET, value);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 28147-89 context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS))
				{
					if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric && this.FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS))
						this.FSymmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS, value);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 28147-89 context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING))
				{
					if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric && this.FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING))
						this.FSymmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING, value);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 28147-89 context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM))
				{
					// The GOST 34.10-2001 setters require both a public-key context and that
					// engine class. The buffer is assigned as given, with no CloneArray as in the
					// getters.
					if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey  && this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
						(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).UKM = value;
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY))
				{
					if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey  && this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
						(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).EphemeralKey = value;
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC))
				{
					if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey  && this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
						(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).CEKMAC = value;
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a GOST 34.10-2001 context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
				{
					if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
					{
						// The nonce is accepted under the same mode-or-support rule as the getter
						// and is stored after passing through CloneArray.
						if (this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smCCM  || this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smGCM  || this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smACPKM_GCM  || this.FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
							this.FSymmetricCrypto.Nonce = SBBufferUtils.__Global.CloneArray< System.Byte >(value);
						else
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
				{
					if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
					{
						// Tag size is read as an integer with 0 as the fallback, so an unreadable
						// buffer sets a tag size of 0.
						if (this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smCCM  || this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smGCM  || this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smACPKM_GCM  || this.FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
							this.FSymmetricCrypto.TagSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
						else
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA))
				{
					if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
					{
						// As in the getter, the associated-data flag is limited to CCM, GCM and
						// ACPKM_GCM, with no support fallback.
						if (this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smCCM  || this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smGCM  || this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smACPKM_GCM)
							this.FSymmetricCrypto.AssociatedData = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
						else
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE))
				{
					if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
					{
						// Both CCM sizes are read as integers with a fallback of 0 and can be set
						// only in smCCM mode.
						if (this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smCCM)
							this.FSymmetricCrypto.AssociatedDataSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
						else
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE))
				{
					if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
					{
						if (this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smCCM)
							this.FSymmetricCrypto.PayloadSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
						else
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE))
				{
					if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric)
					{
						// Matches the value against the ASCII names "pkcs#5" and "ansix923", which
						// map to padding 1 and 2. A null or empty buffer means no padding (0). Any
						// other name throws and includes the value as text in the message.
						if (SBBufferUtils.__Global.CompareContent(value, SBUtils.__Global.BytesOfString("pkcs#5")))
							self.Padding = 1;
						else
						if (SBBufferUtils.__Global.CompareContent(value, SBUtils.__Global.BytesOfString("ansix923")))
							self.Padding = 2;
						else
						if (((value == null) ? 0  : value.Length) == 0)
							self.Padding = 0;
						else
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88082, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(value));
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))
				{
					// The ChaCha20 counter is passed to the cipher unchanged when the cipher
					// reports support for it.
					if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric && this.FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))
						this.FSymmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER, value);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
				{
					if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric && this.FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
					{
						// Setting the Poly1305 additional data needs both support and
						// smChaCha20Poly1305 mode, as in the getter.
						if (this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smChaCha20Poly1305)
							this.FSymmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD, value);
						else
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
				{
					// Writing the tag checks only that the cipher supports the property, whereas
					// the getter also requires smChaCha20Poly1305 mode.
					if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric && this.FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
						this.FSymmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG, value);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
				{
					if (this.FContextKind == TSBBuiltInContextKind.ckSymmetric && this.FSymmetricCrypto.SupportsContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
					{
						if (this.FSymmetricCrypto.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.smChaCha20Poly1305)
							this.FSymmetricCrypto.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE, value);
						else
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a symmetric cipher context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
				{
					// The algorithm-prefix flag is read with a false fallback and applies only to
					// an RSA engine.
					if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey  && this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
					{
						flag = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
						(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).UseAlgorithmPrefix = flag;
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
				{
					if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey)
					{
						// Every public-key engine accepts this flag, so it can be set before any
						// RSA-specific property.
						flag = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
						this.FPublicKeyCrypto.InputIsHash = flag;
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a public key operation context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
				{
					// For RSA, the SSL3 OID switches the engine to SSL3 mode. Any other OID sets
					// the hash algorithm and also resets the crypto type to PKCS1, which overrides
					// an OAEP or PSS scheme chosen earlier. The other listed classes only take the
					// hash algorithm. Unlisted classes and non-public-key contexts ignore the
					// value.
					if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey)
					{
						if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
						{
							if (SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_SSL3))
								(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3;
							else
							{
								(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
								(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
							}
						}
						else
						if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto)
							(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInElgamalPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
						else
						if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto)
							(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
						else
						if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto)
							(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
						else
						if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto)
							(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInGOST2001PublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
				{
					// The hash function OID is stored unchanged and only on the RSA engine. A
					// non-public-key context ignores it without error.
					if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey)
					{
						if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
							(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).HashFuncOID = value;
						else
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88092, "Not a RSA context");
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
				{
					if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey)
					{
						if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
						{
							// Only the three scheme buffers g, M and F are accepted, mapping to
							// PKCS1, OAEP and PSS. Any other value throws with the value shown as
							// text. Set the scheme after the hash algorithm, because setting the
							// hash algorithm resets the scheme.
							if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltIn.__Global.g))
								(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
							else
							if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltIn.__Global.M))
								(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP;
							else
							if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltIn.__Global.F))
								(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).CryptoType = SBCryptoProvBuiltInPKI.TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS;
							else
								throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88082, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(value));
						}
						else
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a RSA context");
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE))
				{
					if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey)
					{
						if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
							(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).SaltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
						else
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a RSA context");
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD))
				{
					if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey)
					{
						if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
							(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).TrailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
						else
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a RSA context");
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM))
				{
					if (this.FContextKind == TSBBuiltInContextKind.ckPublicKey)
					{
						if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto)
							(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInRSAPublicKeyCrypto).MGFAlgorithm = SBConstants.__Global.GetAlgorithmByOID(value, false);
						else
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a RSA context");
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))
				{
					// Only the engine's class is tested here, not FContextKind. In a context of
					// any other kind FPublicKeyCrypto is null, the type test fails, and the error
					// is thrown.
					if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto)
						(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto).PlainECDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a ECDSA context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_EDDSA_HASHED_EDDSA))
				{
					// As with plain ECDSA, the EdDSA settings depend on the engine class alone.
					// The flag is read with a false fallback.
					if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto)
						(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto).HashEdDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a EdDSA context");
				}
				else
				if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_EDDSA_CONTEXT))
				{
					// The EdDSA context buffer is stored on the engine unchanged, without going
					// through CloneArray.
					if (this.FPublicKeyCrypto is SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto)
						(this.FPublicKeyCrypto as SBCryptoProvBuiltInPKI.TElBuiltInEdDSAPublicKeyCrypto).ContextData = value;
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88074, "Not a EdDSA context");
				}
			}
			// Reached after a property has been applied or when the identifier matched none of the
			// branches, in which case nothing changes.
			return ;
		}
	}
	
}
