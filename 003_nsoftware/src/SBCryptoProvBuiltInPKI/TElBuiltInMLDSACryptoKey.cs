/*
 * Holds one ML-DSA key as raw public key bytes, expanded secret key bytes, an optional 32-byte
 * seed and an algorithm OID, and fills in whichever of these can be derived from the others. The
 * parameter set (2, 3 or 5) comes from the OID or, failing that, from the blob sizes. ComputeKey
 * derives missing material and also records a validity verdict in a cache flag pair. GetIsValid,
 * the property accessors, the exporters, Equals and Matches all call ComputeKey on demand. Every
 * mutator clears that cache so the next validity query recomputes it.
 */
using System;
using SBCryptoProvBuiltInPKI;
using SBCryptoProvBuiltIn;
using SBMLDSA;
using SBTypes;
using SBConstants;
using SBCryptoProv;
using SBUtils;
using SBBufferUtils;
using SBBaseClasses;
using SBCryptoProvUtils;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;
using static SBConstants.__Global;
using static SBMLDSA.__Global;
using static SBCryptoProv.__Global;
using static SBCryptoProvUtils.__Global;
namespace SBCryptoProvBuiltInPKI
{
	#pragma warning disable 1591
	
	/// <summary>
	/// ML-DSA key for the built-in provider. Key material lives in byte arrays, and the seed, when
	/// present, is the source both blobs can be regenerated from.
	/// </summary>
	internal class TElBuiltInMLDSACryptoKey : TElBuiltInCryptoKey
	{
		/// <summary>
		/// Returns 2, 3 or 5 for the parameter set, or -1 when none can be determined. A non-empty
		/// OID always decides the result: an unrecognised OID yields -1 even if the blob sizes
		/// would match. Without an OID the secret blob is checked before the public blob. For
		/// example, no OID and a 4032-byte secret key gives 3.
		/// </summary>
		internal int GetMLDSAParamSet()
		{
			int Result = default(int);
			Result = -1;
			if ((((byte[])(this.FAlgorithmOID)) != null ? ((byte[])(this.FAlgorithmOID)).Length : 0) > 0)
			{
				if (CompareContent(this.FAlgorithmOID, SB_OID_MLDSA_44) || CompareContent(this.FAlgorithmOID, SB_OID_HASH_MLDSA_44_SHA512))
					Result = 2;
				else if (CompareContent(this.FAlgorithmOID, SB_OID_MLDSA_65) || CompareContent(this.FAlgorithmOID, SB_OID_HASH_MLDSA_65_SHA512))
					Result = 3;
				else if (CompareContent(this.FAlgorithmOID, SB_OID_MLDSA_87) || CompareContent(this.FAlgorithmOID, SB_OID_HASH_MLDSA_87_SHA512))
					Result = 5;
			}
			else if ((((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) > 0)
			{
				// Expanded secret key sizes for the three sets. Any other length leaves the result
				// at -1.
				if ((((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) == 2560)
					Result = 2;
				else if ((((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) == 4032)
					Result = 3;
				else if ((((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) == 4896)
					Result = 5;
			}
			else if ((((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) > 0)
			{
				// Public key sizes for the three sets. GetIsPublic and ImportPublic accept the
				// same three values.
				if ((((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) == 1312)
					Result = 2;
				else if ((((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) == 1952)
					Result = 3;
				else if ((((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) == 2592)
					Result = 5;
			}
			return Result;
		}
		
		/// <summary>
		/// Derives missing key halves and caches a validity verdict when it can judge one. It does
		/// nothing when the parameter set is unknown. It also does nothing when both blobs are
		/// present, or when only a public key exists without a 32-byte seed. Failures inside the
		/// key routines cache "invalid" and drop the half being derived. They rethrow only if
		/// DefaultExceptionHandler returns true.
		/// </summary>
		internal void ComputeKey()
		{
			TElBuiltInMLDSACryptoKey _temp_this = this;
			byte[] PublicKey = default(byte[]);
			byte[] SecretKey = default(byte[]);
			TSBMLDSAParams MLDSAParams = default(TSBMLDSAParams);
			int ParamSet = default(int);
			Exception Ex = default(Exception);
			{
				PublicKey = (byte[])(EmptyArray());
				SecretKey = (byte[])(EmptyArray());
				// Branches on which material is present. Key generation from a seed is
				// deterministic, so a regenerated half can be compared byte for byte with a
				// supplied one.
				if ((((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) == 0)
				{
					if ((((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) > 0)
					{
						// A secret key plus a 32-byte seed: regenerates both halves from the seed
						// into a scratch secret buffer. The freshly built public key is kept only
						// if the regenerated secret equals the supplied one.
						if ((((byte[])(this.FSeed)) != null ? ((byte[])(this.FSeed)).Length : 0) == 32)
						{
							ParamSet = _temp_this.GetMLDSAParamSet();
							if (ParamSet >= 0)
							{
								ML_DSA_ParamsInit(ref MLDSAParams, ParamSet);
								SetLength(ref this.FPublicKeyBlob, MLDSAParams.PublicKeyLength);
								SetLength(ref SecretKey, MLDSAParams.SecretKeyLength);
								try
								{
									ML_DSA_KeyGenInternal(MLDSAParams, this.FPublicKeyBlob, SecretKey, this.FSeed);
									// A mismatch means the seed and the secret key disagree. The
									// pair is marked invalid and the derived public key is
									// discarded.
									if (!CompareMem(this.FSecretKeyBlob, SecretKey))
									{
										this.FCachedKeyValidity = false;
										this.FKeyValidityIsCached = true;
										ReleaseArray(ref this.FPublicKeyBlob, true);
									}
									else
									{
										this.FCachedKeyValidity = true;
										this.FKeyValidityIsCached = true;
									}
									ReleaseArray(ref SecretKey, true);
								}
								catch (Exception _di_E0)
								{
									Ex = _di_E0;
									this.FCachedKeyValidity = false;
									this.FKeyValidityIsCached = true;
									ReleaseArray(ref SecretKey, true);
									ReleaseArray(ref this.FPublicKeyBlob, true);
									// When the handler returns false, the exception is swallowed
									// and the method returns with the cache already set to
									// invalid.
									if (SBBaseClasses.__Global.DefaultExceptionHandler(Ex, _temp_this.InternalObjectID))
										throw;
								}
							}
						}
						else
						{
							// A secret key without a usable 32-byte seed: the public key is
							// unpacked from the secret key instead.
							ParamSet = _temp_this.GetMLDSAParamSet();
							if (ParamSet >= 0)
							{
								ML_DSA_ParamsInit(ref MLDSAParams, ParamSet);
								SetLength(ref this.FPublicKeyBlob, MLDSAParams.PublicKeyLength);
								try
								{
									// Short-circuit order matters here. The sign/verify check runs
									// only after unpacking succeeded, because it needs the filled
									// public blob.
									if ((!ML_DSA_PackPublicKeyFromSecretKey(MLDSAParams, this.FPublicKeyBlob, this.FSecretKeyBlob)) || (!(PairwiseConsistencyCheck(MLDSAParams))))
									{
										ReleaseArray(ref this.FPublicKeyBlob, true);
										this.FCachedKeyValidity = false;
										this.FKeyValidityIsCached = true;
									}
									else
									{
										// A seed of a wrong non-zero length leaves the cache
										// unset. GetIsValid then reaches its seed-length check and
										// rejects the key.
										if ((((byte[])(this.FSeed)) != null ? ((byte[])(this.FSeed)).Length : 0) == 0)
										{
											this.FCachedKeyValidity = true;
											this.FKeyValidityIsCached = true;
										}
									}
								}
								catch (Exception _di_E1)
								{
									Ex = _di_E1;
									this.FCachedKeyValidity = false;
									this.FKeyValidityIsCached = true;
									ReleaseArray(ref this.FPublicKeyBlob, true);
									if (SBBaseClasses.__Global.DefaultExceptionHandler(Ex, _temp_this.InternalObjectID))
										throw;
								}
							}
						}
					}
					else
					{
						// Only a 32-byte seed is present: both halves are generated from it and
						// trusted as valid.
						if ((((byte[])(this.FSeed)) != null ? ((byte[])(this.FSeed)).Length : 0) == 32)
						{
							ParamSet = _temp_this.GetMLDSAParamSet();
							if (ParamSet >= 0)
							{
								ML_DSA_ParamsInit(ref MLDSAParams, ParamSet);
								SetLength(ref this.FPublicKeyBlob, MLDSAParams.PublicKeyLength);
								SetLength(ref this.FSecretKeyBlob, MLDSAParams.SecretKeyLength);
								try
								{
									ML_DSA_KeyGenInternal(MLDSAParams, this.FPublicKeyBlob, this.FSecretKeyBlob, this.FSeed);
									this.FCachedKeyValidity = true;
									this.FKeyValidityIsCached = true;
								}
								catch (Exception _di_E2)
								{
									Ex = _di_E2;
									this.FCachedKeyValidity = false;
									this.FKeyValidityIsCached = true;
									ReleaseArray(ref this.FPublicKeyBlob, true);
									ReleaseArray(ref this.FSecretKeyBlob, true);
									if (SBBaseClasses.__Global.DefaultExceptionHandler(Ex, _temp_this.InternalObjectID))
										throw;
								}
							}
						}
					}
				}
				else
				{
					// A public key and a seed but no secret: the secret is regenerated. It is kept
					// only when the regenerated public key matches the supplied one.
					if ((((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) == 0 && (((byte[])(this.FSeed)) != null ? ((byte[])(this.FSeed)).Length : 0) == 32)
					{
						ParamSet = _temp_this.GetMLDSAParamSet();
						if (ParamSet >= 0)
						{
							ML_DSA_ParamsInit(ref MLDSAParams, ParamSet);
							SetLength(ref PublicKey, MLDSAParams.PublicKeyLength);
							SetLength(ref this.FSecretKeyBlob, MLDSAParams.SecretKeyLength);
							try
							{
								ML_DSA_KeyGenInternal(MLDSAParams, PublicKey, this.FSecretKeyBlob, this.FSeed);
								if (!CompareMem(this.FPublicKeyBlob, PublicKey))
								{
									this.FCachedKeyValidity = false;
									this.FKeyValidityIsCached = true;
									ReleaseArray(ref this.FSecretKeyBlob, true);
								}
								else
								{
									this.FCachedKeyValidity = true;
									this.FKeyValidityIsCached = true;
								}
								ReleaseArray(ref PublicKey, true);
							}
							catch (Exception _di_E3)
							{
								Ex = _di_E3;
								this.FCachedKeyValidity = false;
								this.FKeyValidityIsCached = true;
								ReleaseArray(ref PublicKey, true);
								ReleaseArray(ref this.FSecretKeyBlob, true);
								if (SBBaseClasses.__Global.DefaultExceptionHandler(Ex, _temp_this.InternalObjectID))
									throw;
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Reports a public part when the public blob has one of the three standard sizes. It also
		/// reports one when the blob is empty but IsSecret holds, since ComputeKey can then derive
		/// it.
		/// </summary>
		protected internal override bool GetIsPublic()
		{
			TElBuiltInMLDSACryptoKey _temp_this = this;
			bool Result = default(bool);
			Result = (((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) == 1312 || (((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) == 1952 || (((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) == 2592 || ((((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) == 0 && _temp_this.IsSecret);
			return Result;
		}
		
		/// <summary>
		/// Reports a secret part for a standard-size expanded secret key. It also reports one for
		/// an empty secret blob with a 32-byte seed, from which the key can be regenerated.
		/// </summary>
		protected internal override bool GetIsSecret()
		{
			bool Result = default(bool);
			Result = (((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) == 2560 || (((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) == 4032 || (((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) == 4896 || (((((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) == 0 && (((byte[])(this.FSeed)) != null ? ((byte[])(this.FSeed)).Length : 0) == 32));
			return Result;
		}
		
		/// <summary>
		/// Keys of this class always report exportable and never persistent.
		/// </summary>
		protected internal override bool GetIsExportable()
		{
			bool Result = default(bool);
			Result = true;
			return Result;
		}
		
		protected internal override bool GetIsPersistent()
		{
			bool Result = default(bool);
			Result = false;
			return Result;
		}
		
		/// <summary>
		/// Returns the cached verdict if one exists. Otherwise it runs ComputeKey, which may itself
		/// set the cache, and then applies length checks and, when strict validation is on,
		/// regeneration checks. The final result is cached.
		/// </summary>
		protected internal override bool GetIsValid()
		{
			TElBuiltInMLDSACryptoKey _temp_this = this;
			byte[] PublicKey = default(byte[]);
			byte[] SecretKey = default(byte[]);
			TSBMLDSAParams MLDSAParams = default(TSBMLDSAParams);
			int ParamSet = default(int);
			bool Public = default(bool);
			bool Secret = default(bool);
			Exception Ex = default(Exception);
			{
				bool Result = default(bool);
				// The cache is cleared by Reset, ClearPublic, ClearSecret, Generate, ImportPublic
				// and every SetKeyProp call.
				if (this.FKeyValidityIsCached)
				{
					Result = this.FCachedKeyValidity;
					return Result;
				}
				Result = true;
				ParamSet = _temp_this.GetMLDSAParamSet();
				if (ParamSet < 0)
				{
					Result = false;
					return Result;
				}
				ML_DSA_ParamsInit(ref MLDSAParams, ParamSet);
				// These flags are captured before ComputeKey. They record what the caller
				// supplied, not what was derived, and the strict branch below depends on that
				// distinction.
				Public = (((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) > 0;
				Secret = (((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) > 0;
				// In most derivation branches ComputeKey caches a verdict, so control often
				// returns here.
				_temp_this.ComputeKey();
				if (this.FKeyValidityIsCached)
				{
					Result = this.FCachedKeyValidity;
					return Result;
				}
				// With nothing derivable and nothing supplied there is no key to validate.
				if ((((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) == 0 && (((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) == 0)
				{
					Result = false;
					return Result;
				}
				// A seed is optional, but a present seed must be exactly 32 bytes.
				if ((((byte[])(this.FSeed)) != null ? ((byte[])(this.FSeed)).Length : 0) > 0 && (((byte[])(this.FSeed)) != null ? ((byte[])(this.FSeed)).Length : 0) != 32)
				{
					Result = false;
					return Result;
				}
				if ((((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) > 0)
				{
					if (Result)
					{
						// Each supplied blob must match the exact length for the resolved set. For
						// example, set 3 needs a 1952-byte public key and a 4032-byte secret key.
						Result = Result && ((((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) == MLDSAParams.PublicKeyLength);
					}
				}
				if ((((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) > 0)
				{
					if (Result)
					{
						Result = Result && ((((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) == MLDSAParams.SecretKeyLength);
					}
				}
				// Strict checks run only when both halves exist and the length checks passed.
				if (Result && (this.FStrictKeyValidation && 
					((((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) > 0) && ((((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) > 0)))
				{
					PublicKey = (byte[])(EmptyArray());
					SecretKey = (byte[])(EmptyArray());
					try
					{
						// A secret key supplied together with a 32-byte seed: both halves are
						// regenerated from the seed and compared with the stored blobs.
						if (Secret && ((((byte[])(this.FSeed)) != null ? ((byte[])(this.FSeed)).Length : 0) == 32))
						{
							SetLength(ref PublicKey, MLDSAParams.PublicKeyLength);
							SetLength(ref SecretKey, MLDSAParams.SecretKeyLength);
							ML_DSA_KeyGenInternal(MLDSAParams, PublicKey, SecretKey, this.FSeed);
							Result = Result && CompareMem(this.FPublicKeyBlob, PublicKey);
							Result = Result && CompareMem(this.FSecretKeyBlob, SecretKey);
							ReleaseArray(ref PublicKey, true);
							ReleaseArray(ref SecretKey, true);
						}
						else
						{
							// Otherwise, when a public key was supplied, it is recomputed from the
							// secret key and compared. A trial signature then has to verify.
							if (Public)
							{
								SetLength(ref PublicKey, MLDSAParams.PublicKeyLength);
								Result = ML_DSA_PackPublicKeyFromSecretKey(MLDSAParams, PublicKey, this.FSecretKeyBlob);
								Result = Result && CompareMem(this.FPublicKeyBlob, PublicKey);
								ReleaseArray(ref PublicKey, true);
								Result = Result && PairwiseSignatureCheck(MLDSAParams);
							}
						}
					}
					catch (Exception _di_E4)
					{
						Ex = _di_E4;
						Result = false;
						ReleaseArray(ref PublicKey, true);
						ReleaseArray(ref SecretKey, true);
						if (SBBaseClasses.__Global.DefaultExceptionHandler(Ex, _temp_this.InternalObjectID))
						throw;
					}
				}
				// Whatever the path, the result is stored so later queries skip all of this work.
				this.FCachedKeyValidity = Result;
				this.FKeyValidityIsCached = true;
				return Result;
			}
		}
		
		/// <summary>
		/// The algorithm identifier is a fixed constant for this class.
		/// </summary>
		protected internal override int GetAlgorithm()
		{
			int Result = default(int);
			Result = 29708;
			return Result;
		}
		
		/// <summary>
		/// Returns null, so this key belongs to no container.
		/// </summary>
		protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
		{
			SBCryptoProv.TElCustomCryptoKeyContainer Result = default(TElCustomCryptoKeyContainer);
			return Result;
		}
		
		/// <summary>
		/// Strict validation starts off. Reset then empties all material and selects the seed
		/// export format.
		/// </summary>
		public TElBuiltInMLDSACryptoKey(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			this.FStrictKeyValidation = false;
			this.Reset();
		}
		
		/// <summary>
		/// Releases every buffer before the base class tears down.
		/// </summary>
		public override void Destroy()
		{
			ReleaseArray(ref this.FAlgorithmOID);
			ReleaseArray(ref this.FPublicKeyBlob, true);
			ReleaseArray(ref this.FSecretKeyBlob, true);
			ReleaseArray(ref this.FSeed, true);
			base.Destroy();
		}
		
		/// <summary>
		/// Returns the key to an empty state. The default secret export format is the seed form,
		/// and the validity cache is cleared.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			SetLength(ref this.FAlgorithmOID, 0);
			ReleaseArray(ref this.FPublicKeyBlob, true);
			ReleaseArray(ref this.FSecretKeyBlob, true);
			ReleaseArray(ref this.FSeed, true);
			this.FSecretKeyFormat = TSBMLDSASecretKeyFormat.mdskfSeed;
			this.FKeyValidityIsCached = false;
			this.FCachedKeyValidity = false;
		}
		
		/// <summary>
		/// Creates a fresh key pair. AParams is applied first through SetKeyProp, so it can set the
		/// OID. A non-zero Bits picks the set and overwrites the OID. Bits is eight times a byte
		/// size: 10496 = 1312 × 8 or 20480 = 2560 × 8 select set 2, and the other pairs map to 3
		/// and 5 the same way.
		/// </summary>
		public override void Generate(int Bits, SBCryptoProv.TElCPParameters AParams = null, SBTypes.TSBProgressFunc ProgressFunc = null, System.Object ProgressData = null)
		{
			TElBuiltInMLDSACryptoKey _temp_this = this;
			TSBMLDSAParams MLDSAParams = default(TSBMLDSAParams);
			int i = default(int);
			int ParamSet = default(int);
			bool _temp_Result = default(bool);
			if (AParams != null)
			{
				// Parameters are applied through SetKeyProp, which also clears the validity cache.
				for (i = 0; i <= AParams.Count - 1; i++)
				{
					SetKeyProp(AParams.get_OIDs(i), AParams[i]);
				}
			}
			// The implied set must be read before the blobs are released below. Once they are
			// empty, only the OID could still name a set.
			int ImpliedParamSet = _temp_this.GetMLDSAParamSet();
			ReleaseArray(ref this.FPublicKeyBlob, true);
			ReleaseArray(ref this.FSecretKeyBlob, true);
			ReleaseArray(ref this.FSeed, true);
			this.FKeyValidityIsCached = false;
			this.FCachedKeyValidity = false;
			// IsPlatformKeyGenerationActive returns false. The platform path is therefore taken
			// only when UsePlatformKeyGeneration is on and RollbackToBuiltInKeyGeneration is off,
			// and ExternalGenerate then throws.
			if (this.FCryptoProvider is TElBuiltInCryptoProvider)
				_temp_Result = ((this.FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration && (IsPlatformKeyGenerationActive() || !(((this.FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration));
			else
				_temp_Result = false;
			// With Bits equal to 0, the set comes from the OID, or from the blob sizes present
			// before this call.
			if (Bits == 0)
				ParamSet = ImpliedParamSet;
			else
				if (Bits == 10496 || Bits == 20480)
			{
				ParamSet = 2;
				this.FAlgorithmOID = (byte[])(SB_OID_MLDSA_44);
			}
			else if (Bits == 15616 || Bits == 32256)
			{
				ParamSet = 3;
				this.FAlgorithmOID = (byte[])(SB_OID_MLDSA_65);
			}
			else if (Bits == 20736 || Bits == 39168)
			{
				ParamSet = 5;
				this.FAlgorithmOID = (byte[])(SB_OID_MLDSA_87);
			}
			else
			{
				ParamSet = -1;
			}
			if (ParamSet < 0)
				throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");
			ML_DSA_ParamsInit(ref MLDSAParams, ParamSet);
			SetLength(ref this.FPublicKeyBlob, MLDSAParams.PublicKeyLength);
			SetLength(ref this.FSecretKeyBlob, MLDSAParams.SecretKeyLength);
			// Buffers are sized before generation because the key routines fill caller-sized
			// arrays. The seed is always 32 bytes.
			SetLength(ref this.FSeed, 32);
			if (_temp_Result)
				ExternalGenerate(MLDSAParams, ref this.FPublicKeyBlob, ref this.FSecretKeyBlob, ref this.FSeed);
			else
				ML_DSA_KeyGen(MLDSAParams, this.FPublicKeyBlob, this.FSecretKeyBlob, this.FSeed);
		}
		
		/// <summary>
		/// Accepts only the three standard public key sizes, and copies Size bytes starting at
		/// StartIndex. Any existing secret key and seed are left untouched.
		/// </summary>
		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null)
		{
			this.FKeyValidityIsCached = false;
			this.FCachedKeyValidity = false;
			if (!(Size == 1312 || Size == 1952 || Size == 2592))
				throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid public key");
			this.FPublicKeyBlob = CloneArrayPtr(Buffer, StartIndex, Size);
		}
		
		/// <summary>
		/// Copies the public key into Buffer. A Size of 0 is a length query that copies nothing. A
		/// non-zero Size must be at least the key length, and on return holds the actual length.
		/// </summary>
		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null)
		{
			TElBuiltInMLDSACryptoKey _temp_this = this;
			// A missing public key is derived first. If derivation fails, the reported length is
			// 0.
			if ((((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) == 0)
			{
				_temp_this.ComputeKey();
			}
			if (Size == 0)
				Size = ((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0;
			else
			{
				if (Size < (((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0))
					throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
				Size = ((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0;
				SBMove(this.FPublicKeyBlob, 0, Buffer, StartIndex, Size);
			}
		}
		
		/// <summary>
		/// Writes the secret key in the layout chosen by FSecretKeyFormat, falling back when the
		/// material for that layout is absent. It follows the same Size protocol as ExportPublic: 0
		/// queries the length, and a smaller buffer throws. Unlike the other accessors, it never
		/// calls ComputeKey.
		/// </summary>
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null)
		{
			int i = default(int);
			int R = default(int);
			TSBMLDSASecretKeyFormat fmt = this.FSecretKeyFormat;
			// Fallbacks: Both without a 32-byte seed becomes ExpandedKey, and Both without a
			// secret blob becomes Seed. ExpandedKey or Plain without a secret blob becomes Seed.
			// Seed without a 32-byte seed becomes ExpandedKey.
			if (fmt == TSBMLDSASecretKeyFormat.mdskfBoth)
			{
				if ((((byte[])(this.FSeed)) != null ? ((byte[])(this.FSeed)).Length : 0) != 32)
					fmt = TSBMLDSASecretKeyFormat.mdskfExpandedKey;
				else
					if ((((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) == 0)
					fmt = TSBMLDSASecretKeyFormat.mdskfSeed;
			}
			else
				if (fmt == TSBMLDSASecretKeyFormat.mdskfExpandedKey || fmt == TSBMLDSASecretKeyFormat.mdskfPlain)
			{
				if ((((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) == 0)
					fmt = TSBMLDSASecretKeyFormat.mdskfSeed;
			}
			else
					if (fmt == TSBMLDSASecretKeyFormat.mdskfSeed)
			{
				if ((((byte[])(this.FSeed)) != null ? ((byte[])(this.FSeed)).Length : 0) != 32)
					fmt = TSBMLDSASecretKeyFormat.mdskfExpandedKey;
			}
			if (fmt == TSBMLDSASecretKeyFormat.mdskfBoth)
			{
				// Sums the outer 4-byte header, the 2-byte seed header, the 32 seed bytes, the
				// 4-byte secret header and the secret blob. For set 2: 2560 + 4 + 2 + 32 + 4 =
				// 2602.
				R = (((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) + 4 + 2 + 32 + 4;
			}
			else
					if (fmt == TSBMLDSASecretKeyFormat.mdskfSeed && (((byte[])(this.FSeed)) != null ? ((byte[])(this.FSeed)).Length : 0) == 32)
			{
				// Seed form: a 2-byte header plus 32 seed bytes.
				R = 34;
			}
			else
					if (fmt == TSBMLDSASecretKeyFormat.mdskfExpandedKey && (((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) > 0)
			{
				R = (((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) + 4;
			}
			else
					if (fmt == TSBMLDSASecretKeyFormat.mdskfPlain && (((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) > 0)
			{
				R = ((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0;
			}
			else
			{
				R = 0;
			}
			// Header lengths are written as two bytes. An R above 32767 is reported as 0, so
			// nothing is written.
			if (R > 32767)
				R = 0;
			// When no layout can be produced, R is 0. The Size value then reads 0 and nothing is
			// copied.
			if (Size == 0)
				Size = R;
			else
			{
				if (Size < R)
					throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
				Size = R;
				if (fmt == TSBMLDSASecretKeyFormat.mdskfBoth)
				{
					i = StartIndex;
					// Outer header: two fixed bytes, then R − 4 as a big-endian 16-bit length. For
					// set 2 that is 2598, written as bytes 10 and 38.
					Buffer[i + 0] = 48;
					Buffer[i + 1] = 130;
					Buffer[i + 2] = (byte)((R - 4) >> 8);
					Buffer[i + 3] = (byte)((R - 4) & 0xFF);
					i += 4;
					Buffer[i + 0] = 4;
					Buffer[i + 1] = 32;
					SBMove(this.FSeed, 0, Buffer, i + 2, 32);
					i += 34;
					Buffer[i + 0] = 4;
					Buffer[i + 1] = 130;
					Buffer[i + 2] = (byte)((((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) >> 8);
					Buffer[i + 3] = (byte)((((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) & 0xFF);
					SBMove(this.FSecretKeyBlob, 0, Buffer, i + 4, ((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0);
				}
				else
						if (fmt == TSBMLDSASecretKeyFormat.mdskfSeed && (((byte[])(this.FSeed)) != null ? ((byte[])(this.FSeed)).Length : 0) == 32)
				{
					// Seed layout: two fixed header bytes, the second being the seed length 32,
					// followed by the seed.
					Buffer[StartIndex + 0] = 128;
					Buffer[StartIndex + 1] = 32;
					SBMove(this.FSeed, 0, Buffer, StartIndex + 2, 32);
				}
				else
						if (fmt == TSBMLDSASecretKeyFormat.mdskfExpandedKey && (((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) > 0)
				{
					// Expanded layout: two fixed bytes, then the blob length big-endian, then the
					// blob. A 4032-byte key gets length bytes 15 and 192.
					Buffer[StartIndex + 0] = 4;
					Buffer[StartIndex + 1] = 130;
					Buffer[StartIndex + 2] = (byte)((((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) >> 8);
					Buffer[StartIndex + 3] = (byte)((((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) & 0xFF);
					SBMove(this.FSecretKeyBlob, 0, Buffer, StartIndex + 4, ((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0);
				}
				else
						if (fmt == TSBMLDSASecretKeyFormat.mdskfPlain && (((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) > 0)
				{
					// Plain layout writes the raw blob with no header.
					SBMove(this.FSecretKeyBlob, 0, Buffer, StartIndex, ((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0);
				}
			}
		}
		
		/// <summary>
		/// Produces an independent key on the same provider with copies of every buffer and
		/// setting, including the cached validity verdict.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoKey Result = default(SBCryptoProv.TElCustomCryptoKey);
			TElBuiltInMLDSACryptoKey key = new TElBuiltInMLDSACryptoKey(this.FCryptoProvider);
			key.FStrictKeyValidation = this.FStrictKeyValidation;
			key.FSecretKeyFormat = this.FSecretKeyFormat;
			key.FAlgorithmOID = (byte[])(CloneArray(this.FAlgorithmOID));
			key.FPublicKeyBlob = (byte[])(CloneArray(this.FPublicKeyBlob));
			key.FSecretKeyBlob = (byte[])(CloneArray(this.FSecretKeyBlob));
			key.FSeed = (byte[])(CloneArray(this.FSeed));
			key.FKeyValidityIsCached = this.FKeyValidityIsCached;
			key.FCachedKeyValidity = this.FCachedKeyValidity;
			Result = key;
			return Result;
		}
		
		/// <summary>
		/// Returns a copy holding only public material. The public key is derived on the copy
		/// first, since ClearSecret removes the seed and secret it would need. ClearSecret also
		/// clears the copied validity cache.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoKey Result = default(TElCustomCryptoKey);
			Result = this.Clone(Params);
			if ((((byte[])((Result as TElBuiltInMLDSACryptoKey).FPublicKeyBlob)) != null ? ((byte[])((Result as TElBuiltInMLDSACryptoKey).FPublicKeyBlob)).Length : 0) == 0)
				(Result as TElBuiltInMLDSACryptoKey).ComputeKey();
			(Result as TElBuiltInMLDSACryptoKey).ClearSecret();
			return Result;
		}
		
		public override void ClearPublic()
		{
			ReleaseArray(ref this.FPublicKeyBlob, true);
			this.FKeyValidityIsCached = false;
			this.FCachedKeyValidity = false;
		}
		
		/// <summary>
		/// Drops the seed along with the secret blob, so nothing remains from which the secret
		/// could be regenerated.
		/// </summary>
		public override void ClearSecret()
		{
			ReleaseArray(ref this.FSecretKeyBlob, true);
			ReleaseArray(ref this.FSeed, true);
			this.FKeyValidityIsCached = false;
			this.FCachedKeyValidity = false;
		}
		
		/// <summary>
		/// Returns a copy of the requested property. Unset values fall back to a copy of Default,
		/// or to an empty array. Public and secret keys are derived on demand through ComputeKey.
		/// Unknown IDs go to the base class.
		/// </summary>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			TElBuiltInMLDSACryptoKey _temp_this = this;
			byte[] Result = default(byte[]);
			int j = default(int);
			if ((((byte[])(Default)) != null ? ((byte[])(Default)).Length : 0) > 0)
				Result = (byte[])(CloneArray(Default));
			else
				Result = (byte[])(EmptyArray());
			if (CompareContent(PropID, SB_KEYPROP_MLDSA_STRICT_VALIDATION))
				Result = GetBufferFromBool(this.FStrictKeyValidation);
			else if (CompareContent(PropID, SB_KEYPROP_MLDSA_ALGORITHM_OID))
			{
				if ((((byte[])(this.FAlgorithmOID)) != null ? ((byte[])(this.FAlgorithmOID)).Length : 0) > 0)
					Result = (byte[])(CloneArray(this.FAlgorithmOID));
			}
			else if (CompareContent(PropID, SB_KEYPROP_MLDSA_PUBLIC_KEY))
			{
				if ((((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) == 0)
				{
					_temp_this.ComputeKey();
				}
				if ((((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) > 0)
					Result = (byte[])(CloneArray(this.FPublicKeyBlob));
			}
			else if (CompareContent(PropID, SB_KEYPROP_MLDSA_SECRET_KEY))
			{
				if ((((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) == 0)
				{
					_temp_this.ComputeKey();
				}
				if ((((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) > 0)
					Result = (byte[])(CloneArray(this.FSecretKeyBlob));
			}
			else if (CompareContent(PropID, SB_KEYPROP_MLDSA_SEED))
			{
				if ((((byte[])(this.FSeed)) != null ? ((byte[])(this.FSeed)).Length : 0) > 0)
					Result = (byte[])(CloneArray(this.FSeed));
			}
			else if (CompareContent(PropID, SB_KEYPROP_MLDSA_SECRET_KEY_FORMAT))
			{
				// Maps the format to the integers 0 to 3. SetKeyProp accepts the same values.
				switch (this.FSecretKeyFormat)
				{
					case TSBMLDSASecretKeyFormat.mdskfPlain:
						j = 0;
						break;
					
					case TSBMLDSASecretKeyFormat.mdskfSeed:
						j = 1;
						break;
					
					case TSBMLDSASecretKeyFormat.mdskfExpandedKey:
						j = 2;
						break;
					
					case TSBMLDSASecretKeyFormat.mdskfBoth:
						j = 3;
						break;
					
					default:
						j = 0;
						break;
				}
				Result = (byte[])(GetBufferFromInteger(j));
			}
			else
				Result = (byte[])(base.GetKeyProp(PropID, Default));
			return Result;
		}
		
		/// <summary>
		/// Stores a copy of the value. Every call, including one for an unknown ID passed to the
		/// base class, first invalidates the cached validity. Blob values are not length-checked
		/// here; GetIsValid checks them later.
		/// </summary>
		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			bool k = default(bool);
			this.FKeyValidityIsCached = false;
			this.FCachedKeyValidity = false;
			if (CompareContent(PropID, SB_KEYPROP_MLDSA_STRICT_VALIDATION))
			{
				k = GetBoolFromBuffer(Value, false);
				if (k && !(this.FStrictKeyValidation))
				{
					this.FKeyValidityIsCached = false;
					this.FCachedKeyValidity = false;
				}
				this.FStrictKeyValidation = k;
				return;
			}
			if (CompareContent(PropID, SB_KEYPROP_MLDSA_ALGORITHM_OID))
			{
				this.FAlgorithmOID = (byte[])(CloneArray(Value));
				return;
			}
			if (CompareContent(PropID, SB_KEYPROP_MLDSA_PUBLIC_KEY))
			{
				this.FPublicKeyBlob = (byte[])(CloneArray(Value));
				return;
			}
			if (CompareContent(PropID, SB_KEYPROP_MLDSA_SECRET_KEY))
			{
				this.FSecretKeyBlob = (byte[])(CloneArray(Value));
				return;
			}
			if (CompareContent(PropID, SB_KEYPROP_MLDSA_SEED))
			{
				this.FSeed = (byte[])(CloneArray(Value));
				return;
			}
			if (CompareContent(PropID, SB_KEYPROP_MLDSA_SECRET_KEY_FORMAT))
			{
				// Values outside 0 to 3, or values that do not parse (which yield the fallback
				// -1), throw instead of changing the format.
				switch (GetIntegerPropFromBuffer(Value, -1))
				{
					case 0:
						this.FSecretKeyFormat = TSBMLDSASecretKeyFormat.mdskfPlain;
						break;
					
					case 1:
						this.FSecretKeyFormat = TSBMLDSASecretKeyFormat.mdskfSeed;
						break;
					
					case 2:
						this.FSecretKeyFormat = TSBMLDSASecretKeyFormat.mdskfExpandedKey;
						break;
					
					case 3:
						this.FSecretKeyFormat = TSBMLDSASecretKeyFormat.mdskfBoth;
						break;
					
					default:
						throw new SBCryptoProv.EElCryptoKeyError(88069, "Invalid property value");
				}
				return;
			}
			base.SetKeyProp(PropID, Value);
		}
		
		/// <summary>
		/// Operations complete synchronously, so this always reports false.
		/// </summary>
		public override bool AsyncOperationFinished()
		{
			bool Result = default(bool);
			Result = false;
			return Result;
		}
		
		/// <summary>
		/// Compares public key bytes with Source's public key property. Unless PublicOnly is set,
		/// it compares secret bytes as well. Missing halves on this side are derived first.
		/// Differing algorithms or lengths give false.
		/// </summary>
		public override bool Equals(SBCryptoProv.TElCustomCryptoKey Source, bool PublicOnly, SBCryptoProv.TElCPParameters Params = null)
		{
			byte[] KeyID = default(byte[]);
			TElBuiltInMLDSACryptoKey _temp_this = this;
			bool Result = default(bool);
			try
			{
				Result = false;
				if (_temp_this.Algorithm != Source.Algorithm)
				return Result;
				if ((((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) == 0 || (((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) == 0)
				{
					_temp_this.ComputeKey();
				}
				KeyID = (byte[])(Source.GetKeyProp(SB_KEYPROP_MLDSA_PUBLIC_KEY));
				// Equal lengths are checked first so the byte comparison never reads past either
				// array.
				Result = (((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) == (((byte[])(KeyID)) != null ? ((byte[])(KeyID)).Length : 0) && CompareMem(this.FPublicKeyBlob, 0, KeyID, 0, ((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0);
				if ((!(PublicOnly) && Result))
				{
					KeyID = (byte[])(Source.GetKeyProp(SB_KEYPROP_MLDSA_SECRET_KEY));
					Result = Result && ((((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0) == (((byte[])(KeyID)) != null ? ((byte[])(KeyID)).Length : 0) && CompareMem(this.FSecretKeyBlob, 0, KeyID, 0, ((byte[])(this.FSecretKeyBlob)) != null ? ((byte[])(this.FSecretKeyBlob)).Length : 0));
				}
			}
			finally
			{
				ReleaseArray(ref KeyID);
			}
			return Result;
		}
		
		/// <summary>
		/// Checks only that the public keys agree, for example a certificate key against a private
		/// key. A missing public key is derived first.
		/// </summary>
		public override bool Matches(SBCryptoProv.TElCustomCryptoKey Source, SBCryptoProv.TElCPParameters Params = null)
		{
			byte[] KeyID = default(byte[]);
			TElBuiltInMLDSACryptoKey _temp_this = this;
			bool Result = default(bool);
			try
			{
				Result = false;
				if (_temp_this.Algorithm != Source.Algorithm)
				return Result;
				if ((((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) == 0)
				{
					_temp_this.ComputeKey();
				}
				KeyID = (byte[])(Source.GetKeyProp(SB_KEYPROP_MLDSA_PUBLIC_KEY));
				Result = (((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0) == (((byte[])(KeyID)) != null ? ((byte[])(KeyID)).Length : 0) && CompareMem(this.FPublicKeyBlob, 0, KeyID, 0, ((byte[])(this.FPublicKeyBlob)) != null ? ((byte[])(this.FPublicKeyBlob)).Length : 0);
			}
			finally
			{
				ReleaseArray(ref KeyID);
			}
			return Result;
		}
		
		/// <summary>
		/// Returns the shared metaclass that the provider uses to create instances of this key
		/// type.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return TElBuiltInMLDSACryptoKey.MetaClass.Instance;
		}
		
		/// <summary>
		/// Factory descriptor: a single static instance builds keys for a given provider and
		/// reports the concrete type.
		/// </summary>
		public class MetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
		{
			public static readonly TElBuiltInMLDSACryptoKey.MetaClass Instance;
			
			protected internal MetaClass()
			{
			}
			
			static MetaClass()
			{
				TElBuiltInMLDSACryptoKey.MetaClass.Instance = new TElBuiltInMLDSACryptoKey.MetaClass();
			}
			
			public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInMLDSACryptoKey(CryptoProvider);
			}
			
			public override System.Type ActualType()
			{
				return typeof(TElBuiltInMLDSACryptoKey);
			}
			
		}

		/// <summary>
		/// Key material. Any of the three buffers may be empty, and ComputeKey fills gaps where the
		/// others allow it.
		/// </summary>
		internal byte[] FPublicKeyBlob;
		internal byte[] FSecretKeyBlob;
		internal byte[] FSeed;
		internal byte[] FAlgorithmOID;
		internal bool FStrictKeyValidation;
		/// <summary>
		/// The cache pair: the second flag is meaningful only while the first is true.
		/// </summary>
		internal bool FKeyValidityIsCached;
		internal bool FCachedKeyValidity;
		/// <summary>
		/// Chooses the layout ExportSecret writes.
		/// </summary>
		internal TSBMLDSASecretKeyFormat FSecretKeyFormat;
		
		/// <summary>
		/// Signs a fixed test message with the secret blob and verifies it with the public blob. A
		/// signing failure throws, while a failed verification returns false. Both blobs must
		/// already be sized for MLDSAParams.
		/// </summary>
		internal bool PairwiseConsistencyCheck(SBMLDSA.TSBMLDSAParams MLDSAParams)
		{
			bool Result = default(bool);
			byte[] Signature = null, TestMessage = BytesOfString("test-data@sample.example");
			SetLength(ref Signature, MLDSAParams.SignatureLength);
			int SignLength = ((byte[])(Signature)) != null ? ((byte[])(Signature)).Length : 0;
			if (!SBMLDSA.__Global.ML_DSA_Sign(MLDSAParams, Signature, ref SignLength, TestMessage, ((byte[])(TestMessage)) != null ? ((byte[])(TestMessage)).Length : 0, EmptyArray(), 0, this.FSecretKeyBlob))
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			Result = SBMLDSA.__Global.ML_DSA_Verify(MLDSAParams, Signature, SignLength, TestMessage, ((byte[])(TestMessage)) != null ? ((byte[])(TestMessage)).Length : 0, EmptyArray(), 0, this.FPublicKeyBlob);
			return Result;
		}
		
		/// <summary>
		/// Performs the same sign-then-verify steps as PairwiseConsistencyCheck. GetIsValid uses it
		/// under strict validation.
		/// </summary>
		internal bool PairwiseSignatureCheck(SBMLDSA.TSBMLDSAParams MLDSAParams)
		{
			bool Result = default(bool);
			byte[] Signature = null, TestMessage = BytesOfString("test-data@sample.example");
			SetLength(ref Signature, MLDSAParams.SignatureLength);
			int SignLength = ((byte[])(Signature)) != null ? ((byte[])(Signature)).Length : 0;
			if (!SBMLDSA.__Global.ML_DSA_Sign(MLDSAParams, Signature, ref SignLength, TestMessage, ((byte[])(TestMessage)) != null ? ((byte[])(TestMessage)).Length : 0, EmptyArray(), 0, this.FSecretKeyBlob))
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			Result = SBMLDSA.__Global.ML_DSA_Verify(MLDSAParams, Signature, SignLength, TestMessage, ((byte[])(TestMessage)) != null ? ((byte[])(TestMessage)).Length : 0, EmptyArray(), 0, this.FPublicKeyBlob);
			return Result;
		}
		
		/// <summary>
		/// Always false here, so platform key generation is never reported as active.
		/// </summary>
		internal static bool IsPlatformKeyGenerationActive()
		{
			bool Result = default(bool);
			Result = false;
			return Result;
		}
		
		/// <summary>
		/// Always throws, so any path that reaches it aborts generation with an error.
		/// </summary>
		internal static void ExternalGenerate(TSBMLDSAParams MLDSAParams, ref System.Byte[] PublicKey, ref System.Byte[] SecretKey, ref System.Byte[] Seed)
		{
			throw new ESecureBlackboxError(88068, "Method not implemented for the active platform: TElBuiltInMLDSACryptoKey.ExternalGenerate()");
		}
		
	}
}
