/*
 * Holds an ML-KEM key as up to three byte arrays (public key, expanded secret key and 64-byte
 * seed) plus an algorithm OID, and derives whichever parts are missing. GetMLKEMParamSet picks the
 * parameter set from the OID, or else from blob lengths. ComputeKey fills a missing blob from the
 * ones present and records a verdict in a pair of cache flags that GetIsValid reuses. Setters,
 * imports, Generate, Reset and the clear methods all reset that cache, so the next validity check
 * recomputes it. Export and property getters call ComputeKey on demand, so a key loaded with only
 * a seed or secret can still yield its public key.
 */
using System;

using SBConstants;
using SBMLKEM;
using SBUtils;
using SBBaseClasses;
using SBRandom;
using SBCryptoProvUtils;
using SBBufferUtils;
using SBCryptoProv;
using SBCryptoProvBuiltIn;

namespace SBCryptoProvBuiltInPKI
{
	internal class TElBuiltInMLKEMCryptoKey : TElBuiltInCryptoKey
	{
		/// <summary>
		/// Raw public key bytes. When no OID is set, its length (800, 1184 or 1568) alone selects
		/// the parameter set, and GetBits reads only this array.
		/// </summary>
		internal byte[] FPublicKeyBlob = null;
		/// <summary>
		/// Expanded secret key bytes. The recognised lengths are 1632, 2400 and 3168, checked in
		/// GetMLKEMParamSet and GetIsSecret.
		/// </summary>
		internal byte[] FSecretKeyBlob = null;
		/// <summary>
		/// Seed from which the deterministic keypair is regenerated. Only a length of exactly 64 is
		/// used; any other nonempty length makes a fresh GetIsValid return false.
		/// </summary>
		internal byte[] FSeed = null;
		/// <summary>
		/// When nonempty, this takes precedence over blob lengths in GetMLKEMParamSet. An
		/// unrecognised OID yields -1 even if the blobs have valid lengths.
		/// </summary>
		internal byte[] FAlgorithmOID = null;
		/// <summary>
		/// Encoding chosen for ExportSecret, which falls back to another format when the chosen one
		/// lacks the seed or expanded key.
		/// </summary>
		internal TSBMLKEMSecretKeyFormat FSecretKeyFormat;
		/// <summary>
		/// When true, GetIsValid also checks that the held public and secret keys belong together,
		/// either by regeneration from the seed or by public-key extraction plus a round trip.
		/// </summary>
		internal bool FStrictKeyValidation;
		/// <summary>
		/// This flag marks FCachedKeyValidity as current. ComputeKey and GetIsValid set both flags;
		/// any change to the key material clears both.
		/// </summary>
		internal bool FKeyValidityIsCached;
		internal bool FCachedKeyValidity;

		/// <summary>
		/// Returns 2, 3 or 4 for the 512, 768 and 1024 sets, or -1. Only the first nonempty source
		/// counts: OID, then public blob, then secret blob. Example: no OID, empty public and a
		/// 2400-byte secret give 3. A 1000-byte public with a 2400-byte secret gives -1, since the
		/// secret is not consulted once the public is nonempty.
		/// </summary>
		internal int GetMLKEMParamSet()
		{
			int Result = -1;

			if (FAlgorithmOID != null && FAlgorithmOID.LongLength > 0)
			{
				if (SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_MLKEM_512))
					Result = 2;
				else
				if (SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_MLKEM_768))
					Result = 3;
				else
				if (SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_MLKEM_1024))
					Result = 4;
			}
			else
			if (FPublicKeyBlob != null && FPublicKeyBlob.LongLength > 0)
			{
				if (FPublicKeyBlob != null && FPublicKeyBlob.LongLength == 800)
					Result = 2;
				else
				if (FPublicKeyBlob != null && FPublicKeyBlob.LongLength == 1184)
					Result = 3;
				else
				if (FPublicKeyBlob != null && FPublicKeyBlob.LongLength == 1568)
					Result = 4;
			}
			else
			if (FSecretKeyBlob != null && FSecretKeyBlob.LongLength > 0)
			{
				if (FSecretKeyBlob != null && FSecretKeyBlob.LongLength == 1632)
					Result = 2;
				else
				if (FSecretKeyBlob != null && FSecretKeyBlob.LongLength == 2400)
					Result = 3;
				else
				if (FSecretKeyBlob != null && FSecretKeyBlob.LongLength == 3168)
					Result = 4;
			}

			return Result;
		}

		/// <summary>
		/// Derives missing blobs in four cases: secret plus seed without public, secret alone, seed
		/// alone, and public plus seed without secret. With both blobs present, or a parameter set
		/// of -1, it does nothing. On exception it caches invalid, releases the arrays it
		/// allocated, and rethrows only if DefaultExceptionHandler says so.
		/// </summary>
		internal void ComputeKey()
		{
			//инициализация
			byte[] PK = null;
			byte[] SK = null;
			TSBMLKEMParams MLKEMParams = new SBMLKEM.TSBMLKEMParams();
			int MLKEMParamSet;
			MLKEMParamSet = this.GetMLKEMParamSet();

			if (FPublicKeyBlob == null || FPublicKeyBlob.LongLength == 0)
			{
				// Case 1 regenerates from the seed into the public field and a scratch secret. The
				// derived public is accepted only if the regenerated secret equals the stored one.
				if (FSecretKeyBlob != null && FSecretKeyBlob.LongLength > 0 && FSeed != null && FSeed.LongLength == 64)
				{
					if (MLKEMParamSet >= 0)
					{
						SBMLKEM.__Global.ML_KEM_ParamsInit(ref MLKEMParams, MLKEMParamSet);

						SBUtils.__Global.SetLength(ref FPublicKeyBlob, MLKEMParams.PublicKeyLength);
						SBUtils.__Global.SetLength(ref SK, MLKEMParams.SecretKeyLength);

						//пытаемся сгенерить
						try
						{
							SBMLKEM.__Global.ML_KEM_KeypairDeterministic(MLKEMParams, FPublicKeyBlob, SK, FSeed);
							// On mismatch the derived public is discarded, so the key stays
							// without a public part and is cached invalid.
							if (!SBBufferUtils.__Global.CompareMem(FSecretKeyBlob, SK))
							{ //сгенерированный не равен предустановленному
								FCachedKeyValidity = false;
								SBUtils.__Global.ReleaseArray(ref FPublicKeyBlob, true);
							}
							else
							{
								FCachedKeyValidity = true;
							}
							FKeyValidityIsCached = true;

							SBUtils.__Global.ReleaseArray(ref SK, true);
						}
						catch (Exception E)
						{
							//невалидно уже из-за генерации.
							FCachedKeyValidity = false;
							FKeyValidityIsCached = true;

							SBUtils.__Global.ReleaseArray(ref SK, true);
							SBUtils.__Global.ReleaseArray(ref FPublicKeyBlob, true);

							//бросаем исключение
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
								throw;
						}
					}
				}
				else

				if (FSecretKeyBlob != null && FSecretKeyBlob.LongLength > 0)
				{
					// Case 2 applies when the seed is absent or not 64 bytes. The public key is
					// extracted from the secret and checked by an encapsulate/decapsulate round
					// trip.
					if (MLKEMParamSet >= 0)
					{
						SBMLKEM.__Global.ML_KEM_ParamsInit(ref MLKEMParams, MLKEMParamSet);

						SBUtils.__Global.SetLength(ref FPublicKeyBlob, MLKEMParams.PublicKeyLength);

						//пытаемся сгенерить
						try
						{
							SBMLKEM.__Global.ML_KEM_ExtractPublicKeyFromSecretKey(MLKEMParams, FPublicKeyBlob, FSecretKeyBlob);

							if (!VerifyKemRoundTrip(MLKEMParams))
							{ //сгенерированный не равен предустановленному
								SBUtils.__Global.ReleaseArray(ref FPublicKeyBlob, true);
								FCachedKeyValidity = false;
								FKeyValidityIsCached = true;
							}
							else
							{
								// With a seed of some other length the result stays uncached, so
								// GetIsValid goes on to reject that seed.
								if (FSeed == null || FSeed.LongLength == 0)
								{  //seed отсутствует - значит полностью валидно
									FCachedKeyValidity = true;
									FKeyValidityIsCached = true;
								}
							}
						}
						catch (Exception E)
						{
							//невалидно уже из-за генерации.
							FCachedKeyValidity = false;
							FKeyValidityIsCached = true;

							SBUtils.__Global.ReleaseArray(ref FPublicKeyBlob, true);

							//бросаем исключение
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
								throw;
						}
					}
				}
				else
				if (FSeed != null && FSeed.LongLength == 64)
				{
					// Case 3 has only a 64-byte seed, so both blobs are generated from it and the
					// key is cached valid.
					if (MLKEMParamSet >= 0)
					{
						SBMLKEM.__Global.ML_KEM_ParamsInit(ref MLKEMParams, MLKEMParamSet);

						SBUtils.__Global.SetLength(ref FPublicKeyBlob, MLKEMParams.PublicKeyLength);
						SBUtils.__Global.SetLength(ref FSecretKeyBlob, MLKEMParams.SecretKeyLength);

						//пытаемся сгенерить
						try
						{
							SBMLKEM.__Global.ML_KEM_KeypairDeterministic(MLKEMParams, FPublicKeyBlob, FSecretKeyBlob, FSeed);

							FCachedKeyValidity = true;
							FKeyValidityIsCached = true;
						}
						catch (Exception E)
						{
							//невалидно уже из-за генерации.
							FCachedKeyValidity = false;
							FKeyValidityIsCached = true;

							SBUtils.__Global.ReleaseArray(ref FPublicKeyBlob, true);
							SBUtils.__Global.ReleaseArray(ref FSecretKeyBlob, true);

							//бросаем исключение
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
								throw;
						}
					}
				}
			}
			else

			if ((FSecretKeyBlob == null || FSecretKeyBlob.LongLength == 0) && FSeed != null && FSeed.LongLength == 64)
			{
				//определяем вариант
				if (MLKEMParamSet >= 0)
				{
					// Case 4 has a public key and a 64-byte seed but no secret. The secret is
					// regenerated into the field and kept only if the regenerated public matches.
					SBMLKEM.__Global.ML_KEM_ParamsInit(ref MLKEMParams, MLKEMParamSet);

					SBUtils.__Global.SetLength(ref PK, MLKEMParams.PublicKeyLength);
					SBUtils.__Global.SetLength(ref FSecretKeyBlob, MLKEMParams.SecretKeyLength);

					//пытаемся сгенерить
					try
					{
						SBMLKEM.__Global.ML_KEM_KeypairDeterministic(MLKEMParams, PK, FSecretKeyBlob, FSeed);

						// Here a mismatch drops the derived secret, leaving only the supplied
						// public and the seed.
						if (!SBBufferUtils.__Global.CompareMem(FPublicKeyBlob, PK))
						{ //сгенерированный не равен предустановленному
							FCachedKeyValidity = false;
							FKeyValidityIsCached = true;

							SBUtils.__Global.ReleaseArray(ref FSecretKeyBlob, true);
						}
						else
						{
							FCachedKeyValidity = true;
							FKeyValidityIsCached = true;
						}

						SBUtils.__Global.ReleaseArray(ref PK, true);
					}
					catch (Exception E)
					{
						//невалидно уже из-за генерации.
						FCachedKeyValidity = false;
						FKeyValidityIsCached = true;

						SBUtils.__Global.ReleaseArray(ref PK, true);
						SBUtils.__Global.ReleaseArray(ref FSecretKeyBlob, true);

						//бросаем исключение
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
							throw;
					}
				}
			}
		}

		/// <summary>
		/// True for a public blob of any of the three valid lengths, or when there is no public
		/// blob but the key is secret, since ComputeKey can then derive one. A public blob of any
		/// other nonzero length gives false.
		/// </summary>
		protected internal override bool GetIsPublic()
		{
			bool Result = (FPublicKeyBlob != null && FPublicKeyBlob.LongLength == 800) ||
				(FPublicKeyBlob != null && FPublicKeyBlob.LongLength == 1184) ||
				(FPublicKeyBlob != null && FPublicKeyBlob.LongLength == 1568) ||
				((FPublicKeyBlob == null || FPublicKeyBlob.LongLength == 0) && this.IsSecret);

			return Result;
		}

		/// <summary>
		/// A seed-only key (empty secret, 64-byte seed) counts as secret because the expanded key
		/// can be generated from it.
		/// </summary>
		protected internal override bool GetIsSecret()
		{
			bool Result = (FSecretKeyBlob != null && FSecretKeyBlob.LongLength == 1632) ||
				(FSecretKeyBlob != null && FSecretKeyBlob.LongLength == 2400) ||
				(FSecretKeyBlob != null && FSecretKeyBlob.LongLength == 3168) ||
				((FSecretKeyBlob == null || FSecretKeyBlob.LongLength == 0) && FSeed != null && FSeed.LongLength == 64);

			return Result;
		}

		protected internal override bool GetIsExportable()
		{
			bool Result = true;
			return Result;
		}

		protected internal override bool GetIsPersistent()
		{
			bool Result = false;
			return Result;
		}

		/// <summary>
		/// Returns the cached answer when present. Otherwise it resolves the parameter set and lets
		/// ComputeKey try to fill and judge the key. Only if that leaves no verdict does it check
		/// presence, seed length, blob lengths against the set and, in strict mode, consistency.
		/// Example: ML-KEM-768 with a 1184-byte public, a 2400-byte secret and strict mode off
		/// passes on lengths alone.
		/// </summary>
		protected internal override bool GetIsValid()
		{
			byte[] PKcalc = null;
			byte[] SKcalc = null;

			TSBMLKEMParams MLKEMParams = new SBMLKEM.TSBMLKEMParams();

			if (FKeyValidityIsCached)
			{
				return FCachedKeyValidity;
			}

			bool Result = true;

			int MLKEMParamSet;
			MLKEMParamSet = this.GetMLKEMParamSet();
			// Returns false without caching when no parameter set can be determined.
			if (MLKEMParamSet < 0)
			{
				Result = false;
				return Result;
			}

			SBMLKEM.__Global.ML_KEM_ParamsInit(ref MLKEMParams, MLKEMParamSet);

			//FStrictKeyValidation=true - ВСЕ ключи должны быть инициированы
			//FStrictKeyValidation=false - нужен как минимум хоть один ключ
			bool CheckPK;
			bool CheckSK;

			// These are captured before ComputeKey, so they record which blobs the caller supplied
			// rather than ones derived below.
			CheckPK = FPublicKeyBlob != null && FPublicKeyBlob.LongLength > 0;
			CheckSK = FSecretKeyBlob != null && FSecretKeyBlob.LongLength > 0;

			// The checks below run only when ComputeKey left no verdict, for example when both
			// blobs were already present or a public key was supplied alone.
			ComputeKey();

			if (FKeyValidityIsCached)
			{
				return FCachedKeyValidity;
			}

			//сначала проверяем целостность набора актуальных ключей
			if ((FPublicKeyBlob == null || FPublicKeyBlob.LongLength == 0) &&
				(FSecretKeyBlob == null || FSecretKeyBlob.LongLength == 0))
			{
				Result = false;
				return Result;
			}

			if (FSeed != null && FSeed.LongLength > 0 && FSeed.LongLength != 64)
			{ //кривой seed
				Result = false;
				return Result;
			}

			if (FPublicKeyBlob != null && FPublicKeyBlob.LongLength > 0)
			{
				Result = Result && (FPublicKeyBlob.LongLength == MLKEMParams.PublicKeyLength);
			}
			if (FSecretKeyBlob != null && FSecretKeyBlob.LongLength > 0)
			{
				Result = Result && (FSecretKeyBlob.LongLength == MLKEMParams.SecretKeyLength);
			}

			// The strict consistency check needs both blobs present.
			if (Result && FStrictKeyValidation && FPublicKeyBlob != null && FPublicKeyBlob.LongLength > 0 && FSecretKeyBlob != null && FSecretKeyBlob.LongLength > 0)
			{
				PKcalc = SBUtils.__Global.EmptyArray();
				SKcalc = SBUtils.__Global.EmptyArray();

				//проверка соответствия
				try
				{
					// With a supplied secret and a 64-byte seed, both keys are regenerated and
					// must match exactly. Otherwise, if the public was supplied, the public is
					// extracted from the secret and compared, then the round trip runs.
					if (CheckSK && FSeed != null && FSeed.LongLength == 64)
					{
						SBUtils.__Global.SetLength(ref PKcalc, MLKEMParams.PublicKeyLength);
						SBUtils.__Global.SetLength(ref SKcalc, MLKEMParams.SecretKeyLength);

						SBMLKEM.__Global.ML_KEM_KeypairDeterministic(MLKEMParams, PKcalc, SKcalc, FSeed);

						Result = Result && SBBufferUtils.__Global.CompareMem(FPublicKeyBlob, PKcalc);
						Result = Result && SBBufferUtils.__Global.CompareMem(FSecretKeyBlob, SKcalc);

						SBUtils.__Global.ReleaseArray(ref PKcalc, true);
						SBUtils.__Global.ReleaseArray(ref SKcalc, true);
					}
					else
					if (CheckPK)
					{
						SBUtils.__Global.SetLength(ref PKcalc, MLKEMParams.PublicKeyLength);

						SBMLKEM.__Global.ML_KEM_ExtractPublicKeyFromSecretKey(MLKEMParams, PKcalc, FSecretKeyBlob);

						Result = Result && SBBufferUtils.__Global.CompareMem(FPublicKeyBlob, PKcalc);

						SBUtils.__Global.ReleaseArray(ref PKcalc, true);

						Result = Result && VerifyKemRoundTripKeys(MLKEMParams);
					}
				}
				catch (Exception E)
				{
					// Any exception from the primitives makes the key invalid. The scratch arrays
					// are released before the handler decides whether to rethrow.
					Result = false;

					//чистим память
					SBUtils.__Global.ReleaseArray(ref PKcalc, true);
					SBUtils.__Global.ReleaseArray(ref SKcalc, true);

					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
						throw;
				}
			}

			// Once cached, this verdict is returned until a method that clears the flags runs.
			FCachedKeyValidity = Result;
			FKeyValidityIsCached = true;

			return Result;
		}

		protected internal override int GetAlgorithm()
		{
			int Result = 29709;
			return Result;
		}

		protected internal override TElCustomCryptoKeyContainer GetKeyContainer()
		{
			TElCustomCryptoKeyContainer Result = null;
			return Result;
		}

		/// <summary>
		/// Derived solely from the public blob length. A key holding only a secret or seed reports
		/// 0 until its public part is computed, for example by ExportPublic.
		/// </summary>
		protected internal override int GetBits()
		{
			int Result;

			if (FPublicKeyBlob != null && FPublicKeyBlob.LongLength == 800)
				Result = 512;
			else
			if (FPublicKeyBlob != null && FPublicKeyBlob.LongLength == 1184)
				Result = 768;
			else
			if (FPublicKeyBlob != null && FPublicKeyBlob.LongLength == 1568)
				Result = 1024;
			else
				Result = 0;


			return Result;
		}

		#region Constructor/Destructor
		/// <summary>
		/// Reset clears the blobs and sets the default seed export format; strict validation starts
		/// off.
		/// </summary>
		public TElBuiltInMLKEMCryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			this.FStrictKeyValidation = false;
			this.Reset();
		}

		/// <summary>
		/// Releases the key-material arrays with the extra flag set and the OID without it, before
		/// base cleanup.
		/// </summary>
		public override void Destroy()
		{
			//PublicKeyBlob
			SBUtils.__Global.ReleaseArray(ref FPublicKeyBlob, true);

			//SecretKeyBlob
			SBUtils.__Global.ReleaseArray(ref FSecretKeyBlob, true);

			//FSeed
			SBUtils.__Global.ReleaseArray(ref FSeed, true);

			//FAlgorithmOID
			SBUtils.__Global.ReleaseArray(ref FAlgorithmOID);

			base.Destroy();
		}
		#endregion

		/// <summary>
		/// The OID is set to an empty array rather than released. GetMLKEMParamSet treats empty and
		/// null alike as no OID.
		/// </summary>
		public override void Reset()
		{
			base.Reset();

			//FAlgorithmOID
			SBUtils.__Global.SetLength(ref FAlgorithmOID, 0);

			//PublicKeyBlob
			SBUtils.__Global.ReleaseArray(ref FPublicKeyBlob, true);

			//SecretKeyBlob
			SBUtils.__Global.ReleaseArray(ref FSecretKeyBlob, true);

			//FSeed
			SBUtils.__Global.ReleaseArray(ref FSeed, true);

			//FSecretKeyFormat
			FSecretKeyFormat = TSBMLKEMSecretKeyFormat.mkskfSeed;

			//cached validity
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
		}

		/// <summary>
		/// Applies AParams through SetKeyProp first, so an OID given there can decide the set when
		/// Bits is 0. It then discards all blobs and the seed, allocates the sizes of the chosen
		/// set and a 64-byte seed, and fills them from a random seed by deterministic keypair
		/// generation. The validity cache is left cleared.
		/// </summary>
		public override void Generate(int Bits, TElCPParameters AParams = default(TElCPParameters), SBTypes.TSBProgressFunc ProgressFunc = default(SBTypes.TSBProgressFunc), object ProgressData = null)
		{
			// set additional parameters
			TSBMLKEMParams MLKEMParams = new SBMLKEM.TSBMLKEMParams();

			int I;
			if (AParams != null)
			{
				for (I = 0; I <= AParams.Count - 1; I++) {
					this.SetKeyProp(AParams.get_OIDs(I), AParams[I]);
				}
			}
			int ImpliedParamSet = this.GetMLKEMParamSet();

			//PublicKeyBlob
			SBUtils.__Global.ReleaseArray(ref FPublicKeyBlob, true);

			//SecretKeyBlob
			SBUtils.__Global.ReleaseArray(ref FSecretKeyBlob, true);

			//FSeed
			SBUtils.__Global.ReleaseArray(ref FSeed, true);

			//cached validity
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;

			//определяем, нужно ли использовать платформенную генерацию
			bool UsePlatformKG;

			// IsPlatformKeyGenerationSupported returns false here. The platform path is therefore
			// taken only when platform generation is requested and rollback to built-in generation
			// is disabled, and GenerateExternal then throws.
			if (FCryptoProvider is TElBuiltInCryptoProvider)
			{
				UsePlatformKG = ((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration &&
					(IsPlatformKeyGenerationSupported() || 
						(((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration == false));
			}
			else
			{
				UsePlatformKG = false;
			}

			//если не задано - определяем из FAlgorithmOID или из PublicKeyBlob
			int MLKEMParamSet;
			// Bits of 0 reuses the level implied by the OID or by the blobs held before they were
			// released.
			if (Bits == 0)
			{
				MLKEMParamSet = ImpliedParamSet;
			}
			else
			if (Bits == 512)
			{
				// Setting the OID keeps later GetMLKEMParamSet calls in agreement with the
				// generated blobs.
				MLKEMParamSet = 2;

				FAlgorithmOID = SBConstants.__Global.SB_OID_MLKEM_512;
			}
			else
			if (Bits == 768)
			{
				MLKEMParamSet = 3;

				FAlgorithmOID = SBConstants.__Global.SB_OID_MLKEM_768;
			}
			else
			if (Bits == 1024)
			{
				MLKEMParamSet = 4;

				FAlgorithmOID = SBConstants.__Global.SB_OID_MLKEM_1024;
			}
			else
				MLKEMParamSet = -1;

			// Any other bit count, or 0 with no OID or blob to imply a level, is rejected.
			if (MLKEMParamSet < 0)
				throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");

			SBMLKEM.__Global.ML_KEM_ParamsInit(ref MLKEMParams, MLKEMParamSet);

			SBUtils.__Global.SetLength(ref FPublicKeyBlob, MLKEMParams.PublicKeyLength);
			SBUtils.__Global.SetLength(ref FSecretKeyBlob, MLKEMParams.SecretKeyLength);
			// The seed is kept after generation, so the key can later be exported in the seed or
			// both formats.
			SBUtils.__Global.SetLength(ref FSeed, 64);
			if (UsePlatformKG)
			{
				//используем внешнюю генерацию
				GenerateExternal(MLKEMParams, ref FPublicKeyBlob, ref FSecretKeyBlob, ref FSeed);
			}
			else
			{
				//внутренняя генерация сида
				SBRandom.__Global.SBRndGenerate(FSeed, 0, 64);

				//внутренняя Kyber-генерация
				SBMLKEM.__Global.ML_KEM_KeypairDeterministic(MLKEMParams, FPublicKeyBlob, FSecretKeyBlob, FSeed);
			}
		}

		/// <summary>
		/// Accepts only the three public key lengths and copies the bytes without further checks.
		/// The secret and seed are left as they were, and the set is later inferred from this
		/// length unless an OID is present.
		/// </summary>
		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = default(TElCPParameters))
		{
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;

			if (Size != 800 && Size != 1184 && Size != 1568)
				throw new EElCryptoKeyError(88070, "Invalid public key");

			FPublicKeyBlob = SBBufferUtils.__Global.CloneArrayPtr(Buffer, StartIndex, Size);
		}

		/// <summary>
		/// Size works as a query: 0 returns the needed length without writing, a smaller nonzero
		/// size throws, and a large enough size receives the copy with Size set to the bytes
		/// written. A key with no public part first tries ComputeKey; if that derives nothing, the
		/// reported length is 0.
		/// </summary>
		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = default(TElCPParameters))
		{
			//генерируем, если еще нет
			if (FPublicKeyBlob == null || FPublicKeyBlob.LongLength == 0)
				this.ComputeKey();

			if (Size == 0)
			{
				Size = (FPublicKeyBlob != null) ? FPublicKeyBlob.Length : 0;
			}
			else
			if (Size < (FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0))
			{
				throw new EElCryptoKeyError(88080, "Buffer too small");
			}
			else
			{
				Size = (FPublicKeyBlob != null) ? FPublicKeyBlob.Length : 0;

				SBBufferUtils.__Global.SBMove(FPublicKeyBlob, 0, Buffer, StartIndex, Size);
			}
		}

		/// <summary>
		/// Picks the effective format and computes the encoded size. It then reports that size,
		/// throws for a short buffer, or writes the encoding, with the same Size convention as
		/// ExportPublic. It does not call ComputeKey, so only material already held is exported.
		/// </summary>
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = default(TElCPParameters))
		{
			// Secret key and / or seed export is in RFC https://datatracker.ietf.org/doc/rfc9936
			/*
			MLKEMSecretKey RFC9936:
			mKEMPrivateKey ::= CHOICE {
			   seed [0] OCTET STRING (SIZE (64)),
			   expandedKey OCTET STRING,
			   both          Both
			}
			Both ::= SEQUENCE {
			   seed    OCTET STRING (SIZE (64)),
			   expandedKey OCTET STRING
			}
			PrivateKeyInfo ::= SEQUENCE {
			   version                   Version,
			   privateKeyAlgorithm       AlgorithmIdentifier,
			   privateKey                MLKEMPrivateKey,
			   attributes           [0]  IMPLICIT Attributes OPTIONAL,
			   ...,
			   [[2: publicKey       [1]  IMPLICIT PublicKey OPTIONAL ]],
			   ...
			}
			*/
			int SKSize;
			int Offset;

			// Fallbacks: Both becomes ExpandedKey without a 64-byte seed, or Seed without an
			// expanded key. ExpandedKey and Plain become Seed without an expanded key. Seed
			// becomes ExpandedKey without a 64-byte seed.
			TSBMLKEMSecretKeyFormat SK_FORMAT = this.FSecretKeyFormat;
			if (SK_FORMAT == TSBMLKEMSecretKeyFormat.mkskfBoth)
			{
				if (FSeed == null || FSeed.LongLength != 64)	SK_FORMAT = TSBMLKEMSecretKeyFormat.mkskfExpandedKey;
				else if (FSecretKeyBlob == null || FSecretKeyBlob.LongLength == 0)	SK_FORMAT = TSBMLKEMSecretKeyFormat.mkskfSeed;
			}
			else if (SK_FORMAT == TSBMLKEMSecretKeyFormat.mkskfExpandedKey || SK_FORMAT == TSBMLKEMSecretKeyFormat.mkskfPlain)
			{
				if (FSecretKeyBlob == null || FSecretKeyBlob.LongLength == 0)	SK_FORMAT = TSBMLKEMSecretKeyFormat.mkskfSeed;
			}
			else if (SK_FORMAT == TSBMLKEMSecretKeyFormat.mkskfSeed)
			{
				if (FSeed == null || FSeed.LongLength != 64) SK_FORMAT = TSBMLKEMSecretKeyFormat.mkskfExpandedKey;
			}

			if (SK_FORMAT == TSBMLKEMSecretKeyFormat.mkskfBoth)
			{
				// Sequence header (4), plus seed octet string (2 + 64), plus expanded-key octet
				// string header (4). For a 2400-byte key this gives 2400 + 74 = 2474 bytes, with
				// 2470 = 0x09A6 written as the sequence length.
				SKSize = FSecretKeyBlob.Length + 4 + 2 + 64 + 4;
			}
			else
			if (SK_FORMAT == TSBMLKEMSecretKeyFormat.mkskfSeed)
			{
				// The seed form is a context-specific [0] primitive tag with a one-byte length:
				// 0x80 0x40, then 64 bytes.
				if (FSeed != null && FSeed.LongLength == 64)
					SKSize = 2 + 64;
				else
					SKSize = 0;
			}
			else
			if (SK_FORMAT == TSBMLKEMSecretKeyFormat.mkskfExpandedKey)
			{
				// The four extra bytes are the octet string tag, 0x82 and a two-byte length. Plain
				// adds no header.
				if (FSecretKeyBlob != null && FSecretKeyBlob.LongLength > 0)
					SKSize = (FSecretKeyBlob != null) ? FSecretKeyBlob.Length + 4 : 0;
				else
					SKSize = 0;
			}
			else
			if (SK_FORMAT == TSBMLKEMSecretKeyFormat.mkskfPlain)
			{
				if (FSecretKeyBlob != null && FSecretKeyBlob.LongLength > 0)
					SKSize = (FSecretKeyBlob != null) ? FSecretKeyBlob.Length : 0;
				else
					SKSize = 0;
			}
			else
				SKSize = 0;

			// Sizes above 32767 are reported as 0.
			if (SKSize > 32767)
				SKSize = 0;

			if (Size == 0)
			{
				Size = SKSize;
			}
			else
			if (Size < SKSize)
			{
				throw new EElCryptoKeyError(88080, "Buffer too small");
			}
			else
			{
				Size = SKSize;

				if (SK_FORMAT == TSBMLKEMSecretKeyFormat.mkskfBoth)
				{
					Offset = StartIndex;

					Buffer[Offset + 0] = 0x30;   //ASN.1 sequence
					Buffer[Offset + 1] = 0x82;
					// Length fields use the 0x82 long form, so two big-endian length bytes follow.
					Buffer[Offset + 2] = (byte)((SKSize - 4) >> 8);
					Buffer[Offset + 3] = (byte)((SKSize - 4) & 0xff);
					Offset += 4;

					Buffer[Offset + 0] = 0x04;   //ASN.1 octetstring (seed)
					Buffer[Offset + 1] = 0x40;
					SBBufferUtils.__Global.SBMove(FSeed, 0, Buffer, Offset + 2, 64);
					Offset += 2 + 64;

					Buffer[Offset + 0] = 0x04;  //ASN.1 octetstring (expanded private key)
					Buffer[Offset + 1] = 0x82;
					Buffer[Offset + 2] = (byte)((FSecretKeyBlob != null) ? FSecretKeyBlob.Length >> 8: 0);
					Buffer[Offset + 3] = (byte)((FSecretKeyBlob != null) ? FSecretKeyBlob.Length & 0xff : 0);
					SBBufferUtils.__Global.SBMove(FSecretKeyBlob, 0, Buffer, Offset + 4, (FSecretKeyBlob != null) ? FSecretKeyBlob.Length : 0);
				}
				else
				if (SK_FORMAT == TSBMLKEMSecretKeyFormat.mkskfSeed)
				{
					if (FSeed != null && FSeed.LongLength == 64)
					{
						Buffer[StartIndex + 0] = 0x80;
						Buffer[StartIndex + 1] = 0x40;  //64
						SBBufferUtils.__Global.SBMove(FSeed, 0, Buffer, StartIndex + 2, 64);
					}
				}
				else
				if (SK_FORMAT == TSBMLKEMSecretKeyFormat.mkskfExpandedKey)
				{
					if (FSecretKeyBlob != null && FSecretKeyBlob.LongLength > 0)
					{
						Buffer[StartIndex + 0] = 0x04;   //ASN.1 octetstring
						Buffer[StartIndex + 1] = 0x82;
						Buffer[StartIndex + 2] = (byte)((FSecretKeyBlob != null) ? FSecretKeyBlob.Length >> 8 : 0);
						Buffer[StartIndex + 3] = (byte)((FSecretKeyBlob != null) ? FSecretKeyBlob.Length & 0xff : 0);
						SBBufferUtils.__Global.SBMove(FSecretKeyBlob, 0, Buffer, StartIndex + 4, (FSecretKeyBlob != null) ? FSecretKeyBlob.Length : 0);
					}
				}
				else
				if (SK_FORMAT == TSBMLKEMSecretKeyFormat.mkskfPlain)
				{
					if (FSecretKeyBlob != null && FSecretKeyBlob.LongLength > 0)
					{
						SBBufferUtils.__Global.SBMove(FSecretKeyBlob, 0, Buffer, StartIndex, (FSecretKeyBlob != null) ? FSecretKeyBlob.Length : 0);
					}
				}
			}
		}

		/// <summary>
		/// Deep-copies every array and also copies the validity cache, so the clone returns the
		/// same cached verdict without revalidating.
		/// </summary>
		public override TElCustomCryptoKey Clone(TElCPParameters Params = default(TElCPParameters))
		{
			TElCustomCryptoKey Result;
			TElBuiltInMLKEMCryptoKey Clone = new TElBuiltInMLKEMCryptoKey(this.FCryptoProvider);

			Clone.FStrictKeyValidation = this.FStrictKeyValidation;

			Clone.FSecretKeyFormat = this.FSecretKeyFormat;

			Clone.FAlgorithmOID = SBBufferUtils.__Global.CloneArray(this.FAlgorithmOID);

			Clone.FPublicKeyBlob = SBBufferUtils.__Global.CloneArray(this.FPublicKeyBlob);

			Clone.FSecretKeyBlob = SBBufferUtils.__Global.CloneArray(this.FSecretKeyBlob);

			Clone.FSeed = SBBufferUtils.__Global.CloneArray(this.FSeed);

			Clone.FKeyValidityIsCached = this.FKeyValidityIsCached;
			Clone.FCachedKeyValidity = this.FCachedKeyValidity;

			Result = Clone;
			return Result;
		}

		/// <summary>
		/// The public part is derived on the clone before ClearSecret removes the secret and seed,
		/// since afterwards nothing would remain to derive it from.
		/// </summary>
		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = default(TElCPParameters))
		{
			TElCustomCryptoKey Result;
			Result = this.Clone(Params);
			if ((Result as TElBuiltInMLKEMCryptoKey).FPublicKeyBlob == null || (Result as TElBuiltInMLKEMCryptoKey).FPublicKeyBlob.LongLength == 0)
				(Result as TElBuiltInMLKEMCryptoKey).ComputeKey();
			(Result as TElBuiltInMLKEMCryptoKey).ClearSecret();
			return Result;
		}

		public override void ClearPublic()
		{
			//PublicKeyBlob
			SBUtils.__Global.ReleaseArray(ref FPublicKeyBlob, true);

			//cached validity
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
		}

		/// <summary>
		/// The seed is removed too, because a seed alone would still make GetIsSecret true.
		/// </summary>
		public override void ClearSecret()
		{
			//SecretKeyBlob
			SBUtils.__Global.ReleaseArray(ref FSecretKeyBlob, true);

			//FSeed
			SBUtils.__Global.ReleaseArray(ref FSeed, true);

			//cached validity
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
		}

		/// <summary>
		/// A nonempty Default is copied as the fallback. The strict-validation and format
		/// properties always return the stored value; the other ML-KEM properties keep the fallback
		/// only when the requested data is absent. Public and secret requests call ComputeKey
		/// first, which can populate blobs and set the validity cache as a side effect. Unknown IDs
		/// go to the base class.
		/// </summary>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = default(byte[]))
		{
			byte[] Result;
			int IntValue;

			if (Default != null && Default.LongLength > 0)
				Result = SBBufferUtils.__Global.CloneArray(Default);
			else
				Result = SBUtils.__Global.EmptyArray();

			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_MLKEM_STRICT_VALIDATION))
			{
				Result = SBCryptoProvUtils.__Global.GetBufferFromBool(this.FStrictKeyValidation);
			}
			else
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_MLKEM_ALGORITHM_OID))
			{
				if (FAlgorithmOID != null && FAlgorithmOID.LongLength > 0)
					Result = SBBufferUtils.__Global.CloneArray(this.FAlgorithmOID);
			}
			else
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_MLKEM_PUBLIC_KEY))
			{
				if (FPublicKeyBlob == null || FPublicKeyBlob.LongLength == 0)
					this.ComputeKey();
				if (FPublicKeyBlob != null && FPublicKeyBlob.LongLength > 0)
					Result = SBBufferUtils.__Global.CloneArray(this.FPublicKeyBlob);
			}
			else
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_MLKEM_SECRET_KEY))
			{
				if (FSecretKeyBlob == null || FSecretKeyBlob.LongLength == 0)
					this.ComputeKey();
				if (FSecretKeyBlob != null && FSecretKeyBlob.LongLength > 0)
					Result = SBBufferUtils.__Global.CloneArray(this.FSecretKeyBlob);
			}
			else
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_MLKEM_SEED))
			{
				if (FSeed != null && FSeed.LongLength > 0)
					Result = SBBufferUtils.__Global.CloneArray(this.FSeed);
			}
			else
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_MLKEM_SECRET_KEY_FORMAT))
			{
				// The numbering 0 Plain, 1 Seed, 2 ExpandedKey, 3 Both matches the one SetKeyProp
				// accepts.
				switch (FSecretKeyFormat)
				{
					case TSBMLKEMSecretKeyFormat.mkskfPlain:
						IntValue = 0;
						break;
					case TSBMLKEMSecretKeyFormat.mkskfSeed:
						IntValue = 1;
						break;
					case TSBMLKEMSecretKeyFormat.mkskfExpandedKey:
						IntValue = 2;
						break;
					case TSBMLKEMSecretKeyFormat.mkskfBoth:
						IntValue = 3;
						break;
					default:
						IntValue = 0;
						break;
				}
				Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(IntValue);
			}
			else
				Result = base.GetKeyProp(PropID, Default);

			return Result;
		}

		/// <summary>
		/// Every call clears the validity cache before dispatch, including calls that then throw on
		/// a bad format value. Array values are copied with no length check; mismatched lengths
		/// show up later in GetMLKEMParamSet or GetIsValid.
		/// </summary>
		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;

			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_MLKEM_STRICT_VALIDATION))
			{
				bool NewStrictValidation = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
				if (NewStrictValidation && !this.FStrictKeyValidation)
				{ //сбрасываем "кэширование", чтобы проверить всё
					FKeyValidityIsCached = false;
					FCachedKeyValidity = false;
				}

				this.FStrictKeyValidation = NewStrictValidation;
			}
			else
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_MLKEM_ALGORITHM_OID))
			{
				this.FAlgorithmOID = SBBufferUtils.__Global.CloneArray(Value);
			}
			else
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_MLKEM_PUBLIC_KEY))
			{
				this.FPublicKeyBlob = SBBufferUtils.__Global.CloneArray(Value);
			}
			else
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_MLKEM_SECRET_KEY))
			{
				this.FSecretKeyBlob = SBBufferUtils.__Global.CloneArray(Value);
			}
			else
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_MLKEM_SEED))
			{
				this.FSeed = SBBufferUtils.__Global.CloneArray(Value);
			}
			else
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_MLKEM_SECRET_KEY_FORMAT))
			{
				// Any value other than 0 to 3, including the -1 given as default, lands in the
				// throwing branch.
				switch (SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, -1))
				{
					case 0:
						FSecretKeyFormat = TSBMLKEMSecretKeyFormat.mkskfPlain;
						break;
					case 1:
						FSecretKeyFormat = TSBMLKEMSecretKeyFormat.mkskfSeed;
						break;
					case 2:
						FSecretKeyFormat = TSBMLKEMSecretKeyFormat.mkskfExpandedKey;
						break;
					case 3:
						FSecretKeyFormat = TSBMLKEMSecretKeyFormat.mkskfBoth;
						break;
					default:
						throw new EElCryptoKeyError(88069, "Invalid property value");
				}
			}
			else
				base.SetKeyProp(PropID, Value);
		}

		public override bool AsyncOperationFinished()
		{
			bool Result = true;
			return Result;
		}

		/// <summary>
		/// Compares public keys and, unless PublicOnly is set, secret keys, by length and then
		/// bytes. Algorithms must match first. This key is completed by ComputeKey; the Source side
		/// is read through GetKeyProp.
		/// </summary>
		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = default(TElCPParameters))
		{
			byte[] Buf = null;
			try
			{

				bool Result;
				Result = false;

				//сравниваем
				if (this.Algorithm != Source.Algorithm)
					return Result;

				if ((FPublicKeyBlob == null || FPublicKeyBlob.LongLength == 0) ||
					(FSecretKeyBlob == null || FSecretKeyBlob.LongLength == 0)
				)
				{
					this.ComputeKey();
				}

				Buf = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_PUBLIC_KEY);
				Result = ((FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0) == (Buf != null ? Buf.Length : 0)) &&
					SBBufferUtils.__Global.CompareMem(FPublicKeyBlob, 0, Buf, 0, (FPublicKeyBlob != null) ? FPublicKeyBlob.Length : 0);

				if (!PublicOnly && Result)
				{
					Buf = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_SECRET_KEY);
					Result = Result &&
						(FSecretKeyBlob != null ? FSecretKeyBlob.Length : 0) == (Buf != null ? Buf.Length : 0) &&
						SBBufferUtils.__Global.CompareMem(FSecretKeyBlob, 0, Buf, 0, (FSecretKeyBlob != null) ? FSecretKeyBlob.Length : 0);
				}

				return Result;
			}
			finally
			{
				// Releases the last buffer fetched from Source whichever way the method exits.
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}

		/// <summary>
		/// Works like Equals with PublicOnly set, but only this key's public part is derived when
		/// missing.
		/// </summary>
		public override bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = default(TElCPParameters))
		{
			byte[] Buf = null;
			try
			{

				bool Result;
				Result = false;

				//сравниваем
				if (this.Algorithm != Source.Algorithm)
					return Result;

				if (FPublicKeyBlob == null || FPublicKeyBlob.LongLength == 0)
				{
					this.ComputeKey();
				}

				Buf = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_PUBLIC_KEY);
				Result = ((FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0) == (Buf != null ? Buf.Length : 0)) &&
					SBBufferUtils.__Global.CompareMem(FPublicKeyBlob, 0, Buf, 0, (FPublicKeyBlob != null) ? FPublicKeyBlob.Length : 0);

				return Result;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}

		public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return TElBuiltInMLKEMCryptoKey.MetaClass.Instance;
		}


		//внутренние функции проверки валидности с помощью релевантного ключа:
		//шифруем открытым ключом и расшифровываем секретным
		internal bool VerifyKemRoundTrip(TSBMLKEMParams MLKEMParams)
		{
			// Encapsulates to the held public key and decapsulates with the held secret. The
			// result is true only when decapsulation returns 0 and both shared secrets are equal.
			// The buffers are sized from MLKEMParams, which must describe the same set as the
			// blobs.
			byte[] Ciphertext = null;
			byte[] SS = null;
			byte[] SS2 = null;

			SBUtils.__Global.SetLength(ref Ciphertext, MLKEMParams.CiphertextLength);
			SBUtils.__Global.SetLength(ref SS, MLKEMParams.SharedSecretLength);
			SBUtils.__Global.SetLength(ref SS2, MLKEMParams.SharedSecretLength);

			SBMLKEM.__Global.ML_KEM_Encapsulate(MLKEMParams, Ciphertext, SS, this.FPublicKeyBlob);

			//decapsulate with secret key and ciphertext
			bool Result = (SBMLKEM.__Global.ML_KEM_Decapsulate(MLKEMParams, SS2, Ciphertext, FSecretKeyBlob) == 0) && SBBufferUtils.__Global.CompareContent(SS, SS2);

			return Result;
		}
		/// <summary>
		/// Performs the same round trip for the strict branch of GetIsValid.
		/// </summary>
		internal bool VerifyKemRoundTripKeys(TSBMLKEMParams MLKEMParams)
		{
			byte[] Ciphertext = null;
			byte[] SS = null;
			byte[] SS2 = null;

			SBUtils.__Global.SetLength(ref Ciphertext, MLKEMParams.CiphertextLength);
			SBUtils.__Global.SetLength(ref SS, MLKEMParams.SharedSecretLength);
			SBUtils.__Global.SetLength(ref SS2, MLKEMParams.SharedSecretLength);

			SBMLKEM.__Global.ML_KEM_Encapsulate(MLKEMParams, Ciphertext, SS, this.FPublicKeyBlob);

			//decapsulate with secret key and ciphertext
			bool Result = (SBMLKEM.__Global.ML_KEM_Decapsulate(MLKEMParams, SS2, Ciphertext, FSecretKeyBlob) == 0) && SBBufferUtils.__Global.CompareContent(SS, SS2);

			return Result;
		}

		/// <summary>
		/// Returns false here, which steers Generate to the built-in generator unless rollback is
		/// disabled.
		/// </summary>
		internal static bool IsPlatformKeyGenerationSupported()
		{
			bool Result = false;
			return Result;
		}

		/// <summary>
		/// No platform generator exists here, so this always throws.
		/// </summary>
		internal static void GenerateExternal(TSBMLKEMParams MLKEMParams, ref byte[] PublicKey, ref byte[] SecretKey, ref byte[] Seed)
		{
			//здесь нет реализации платформенной генерации
			throw new ESecureBlackboxError(88068, "Method not implemented for the active platform: TElBuiltInMLDSACryptoKey.ExternalGenerate()");
		}


		public new class MetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
		{
			public static readonly TElBuiltInMLKEMCryptoKey.MetaClass Instance = new TElBuiltInMLKEMCryptoKey.MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElBuiltInMLKEMCryptoKey);
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInMLKEMCryptoKey(CryptoProvider);
			}
		}
	}
}
