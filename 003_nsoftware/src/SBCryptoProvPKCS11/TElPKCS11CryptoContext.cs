/*
 * Holds the state of one PKCS#11 operation for a provider: detached sign or verify, encrypt or
 * decrypt, or hash. The constructors record the algorithm, mode, key, operation and the provider's
 * session handle, then call Init. Init classifies the algorithm, applies the caller's parameters
 * through SetContextProp, builds a mechanism structure sized for the loaded module, acquires a
 * session and calls PrepareOperation. PrepareOperation chooses the mechanism, the key handle and
 * any IV parameter. Destroy frees what PrepareOperation created and releases the session taken in
 * Init, so each successfully built context must end with Destroy.
 */
using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;
using SBPKCS11Base;
using SBPKCS11Common;
using SBBufferUtils;
using SBCryptoProv;
using SBCryptoProvUtils;
using SBTypes; 

namespace SBCryptoProvPKCS11
{
	internal class TElPKCS11CryptoContext  : TElCustomCryptoContext
	{
		protected internal int FAlgorithm;
		protected internal TElCustomCryptoKey FKey;
		/// <summary>
		/// Key handle actually passed to the token; this may be a temporary key object that this
		/// context created.
		/// </summary>
		protected internal uint FActualKeyHandle;
		/// <summary>
		/// When true, Destroy removes the object behind FActualKeyHandle from the session. It is
		/// set only when a generic secret was copied into an algorithm-specific key.
		/// </summary>
		protected internal bool FReleaseKeyHandle;
		/// <summary>
		/// True when FKey was replaced by the public key returned from GetPublic; Destroy then
		/// releases that key object through its own provider.
		/// </summary>
		protected internal bool FReleaseKeyObject;
		protected internal byte[] FSpool;
		protected internal byte[] FSignSource;
		protected internal TSBPKCS11CryptoContextType FContextType;
		protected internal int FHashAlgorithm;
		protected internal bool FInputIsHash;
		protected internal byte[] FHashFuncOID;
		/// <summary>
		/// Software hash context from another provider, created only for detached sign or verify
		/// when no combined hash-and-sign mechanism was chosen.
		/// </summary>
		protected internal TElCustomCryptoContext FHashContext;
		protected internal TSBPKCS11CryptoContextOperation FOperation;
		protected internal bool FUseAlgorithmPrefix;
		protected internal bool FUseOAEP;
		protected internal bool FUsePSS;
		protected internal int FSaltSize;
		protected internal int FMGFAlgorithm;
		protected internal byte[] FStrLabel;
		protected internal int FMode;
		protected internal uint FSessionHandle;
		protected internal SB_CK_MECHANISM FMechanism;
		protected internal byte[] FMechanismParameter;
		/// <summary>
		/// A value of -1 means no combined signature mechanism was selected, and the data must be
		/// hashed through FHashContext.
		/// </summary>
		protected internal int FSpecSignMechanism;
		protected internal byte[] FSignature;
		protected internal bool FOperationDone;
		protected internal int FOperationResult;
		/// <summary>
		/// Keeps FMechanismParameter pinned, so the address stored in FMechanism.pParameter stays
		/// valid for native calls until the pin is freed here or in Destroy.
		/// </summary>
		protected internal GCHandle FMechanismParameterPin;

		/// <summary>
		/// Any earlier pin is freed before the buffer is replaced; otherwise the old array would
		/// stay pinned with nothing to free it. A copy of Data is pinned, so later changes to the
		/// caller's array do not reach the mechanism.
		/// </summary>
		protected internal void SetMechanismParameter(byte[] Data)
		{
			if (FMechanismParameterPin.IsAllocated)
				FMechanismParameterPin.Free();

			FMechanismParameter = SBBufferUtils.__Global.CloneArray(Data, 0, Data?.Length ?? 0);
			FMechanismParameterPin =
			    GCHandle
			        .Alloc(FMechanismParameter, GCHandleType.Pinned);
		}

		protected internal override int GetAlgorithm()
		{
			int result = FAlgorithm;
			return result;
		}

		protected internal override int GetAlgorithmClass()
		{
			int result = FProvider.GetAlgorithmClass(FAlgorithm);
			return result;
		}

		/// <summary>
		/// Key size in bits comes from the key object; a context without a key reports 0.
		/// </summary>
		protected internal override int GetKeySize()
		{
			int result =FKey != null ? FKey.Bits : 0;
			return result;
		}

		protected internal override void SetKeySize(int Value)
		{
			throw new EElPKCS11CryptoProviderError(88091, "Cannot modify read-only property");
		}

		protected internal override int GetBlockSize()
		{
			throw new EElPKCS11CryptoProviderError(88066, "Unsupported feature");
		}

		protected internal override void SetBlockSize(int Value)
		{
			throw new EElPKCS11CryptoProviderError(88066, "Unsupported feature");
		}

		protected internal override int GetDigestSize()
		{
			throw new EElPKCS11CryptoProviderError(88066, "Unsupported feature");
		}

		protected internal override void SetDigestSize(int Value)
		{
			throw new EElPKCS11CryptoProviderError(88066, "Unsupported feature");
		}

		protected internal override int GetMode()
		{
			int result = 0;
			return result;
		}

		protected internal override void SetMode(int Value)
		{
			throw new EElPKCS11CryptoProviderError("Cannot modify read-only property");
		}

		protected internal override int GetPadding()
		{
			int result = 0;
			return result;
		}

		protected internal override void SetPadding(int Value)
		{
		}

		/// <summary>
		/// The order of steps matters. Parameters are applied before PrepareOperation, because
		/// PrepareOperation reads FHashAlgorithm, FInputIsHash, FUsePSS and FMode.
		/// </summary>
		protected internal void Init(TElCPParameters Params)
		{
			if (SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm))
				FContextType = TSBPKCS11CryptoContextType.cctPKICrypto;
			else 
			    if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
				FContextType = TSBPKCS11CryptoContextType.cctSymCrypto;
			else 
			    if (SBConstants.__Global.IsHashAlgorithm(FAlgorithm))
				FContextType = TSBPKCS11CryptoContextType.cctHash;
			else 
			    if (SBConstants.__Global.IsMACAlgorithm(FAlgorithm))
				FContextType = TSBPKCS11CryptoContextType.cctHMAC;
			else
				FContextType = TSBPKCS11CryptoContextType.cctUndefined;

			if (Params != null)
			{
				for (int i = 0; i < Params.Count; i++)
					SetContextProp(Params.get_OIDs(i), Params[i]);
			}

			// The mechanism structure is laid out with the module's alignment, pointer size, long
			// size and padding mode, so its fields match what the loaded native library expects.
			FMechanism = new SB_CK_MECHANISM(((TElPKCS11CryptoProvider)FProvider).FModule.PlatformAlignment,
			    ((TElPKCS11CryptoProvider)FProvider).FModule.PlatformPointerSize,
			    ((TElPKCS11CryptoProvider)FProvider).FModule.PlatformLongIntSize,
			    ((TElPKCS11CryptoProvider)FProvider).FModule.AnsiCPaddingMode);
			FHashContext = null;

			((TElPKCS11CryptoProvider)FProvider).AcquireSession();
			// If any later step throws, the constructor never completes and Destroy will not run,
			// so the session acquired just above is released here before rethrowing.
			try
			{
				// GetSession looks up the current FSessionHandle and throws 88104 if the module no
				// longer has that session.
				FSessionHandle = GetSession().Handle;
				PrepareOperation();
			}
			catch
			{
				((TElPKCS11CryptoProvider)FProvider).ReleaseSession();
				throw;
			}
		}

		/// <summary>
		/// Each branch sets up one kind of operation. Detached sign or verify on unhashed input
		/// picks either a combined token mechanism or a software hash context. Symmetric and
		/// public-key encrypt or decrypt fill in FMechanism and the key handle. Hashing resolves a
		/// digest mechanism.
		/// </summary>
		protected internal void PrepareOperation()
		{
			TElPKCS11AlgorithmInfo GeneralAlgInfo = null, SpecificAlgInfo = null;
			bool IsPSS = false;
			TElCustomCryptoProvider prov;
			int config;
			TElPKCS11AlgorithmInfo AlgInfo;
			TElCustomCryptoKey tmpKey;

			IsPSS = false;
			if (((FOperation == TSBPKCS11CryptoContextOperation.ccoSignDetached) || (FOperation == TSBPKCS11CryptoContextOperation.ccoVerifyDetached)) && !FInputIsHash)
			{
				FindAlgorithmInfos(FAlgorithm, FHashAlgorithm, ref GeneralAlgInfo, ref SpecificAlgInfo);
				// This reads as (forced option and specific found) or (no general and specific
				// found). For example, if the slot supports both raw RSA and a hash-with-RSA
				// mechanism and the option is off, FSpecSignMechanism stays -1 and hashing happens
				// in software.
				if (((TElPKCS11CryptoProviderOptions)FProvider.Options).FForceUseForIndirectHashingOperations &&
				    (SpecificAlgInfo != null) || (GeneralAlgInfo == null) && (SpecificAlgInfo != null))
					FSpecSignMechanism = (int)SpecificAlgInfo.Mechanism;

				if (FSpecSignMechanism == -1)
				{
					// The data is hashed by another provider that is suitable for the hash class,
					// and the token then signs or verifies only the digest.
					prov = ((TElPKCS11CryptoProvider)FProvider).ReturnCryptoProviderManager().GetSuitableProvider(7,
					    FHashAlgorithm, 0, null, null);
					FHashContext = prov.HashInit(FHashAlgorithm, (TElCustomCryptoKey)null, (TElCPParameters)null, (TSBProgressFunc)null, null);
				}
			}
			else if (((FOperation == TSBPKCS11CryptoContextOperation.ccoEncrypt) || (FOperation == TSBPKCS11CryptoContextOperation.ccoDecrypt)) &&
			    (FContextType == TSBPKCS11CryptoContextType.cctSymCrypto))
			{
				// For symmetric operations the flag passed to Find is true only when FMode is 0 or
				// 2.
				IsPSS = FMode == 2 || FMode == 0;
				config = PKCS11AlgorithmConverter().Find(FAlgorithm, FMode, 1, IsPSS);

				if (config < 0)
					throw new EElPKCS11CryptoProviderError(88081, 
					    Algorithm, "Unsupported algorithm ({0})", Algorithm);

				AlgInfo = PKCS11AlgorithmConverter()[config];

				// A generic secret key is copied into a key object made for this algorithm and
				// mode. The copy belongs to this context and is removed in Destroy.
				if ((FKey as TElPKCS11CryptoKey).IsGenericSecret())
				{
					FActualKeyHandle = (FKey as TElPKCS11CryptoKey).CreateRealSymmetricKeyCopy(FAlgorithm, FMode);
					FReleaseKeyHandle = true;
				}
				else
				{
					FActualKeyHandle = (FKey as TElPKCS11CryptoKey).FHandle;
					FReleaseKeyHandle = false;
				}

				FMechanism.mechanism = AlgInfo.Mechanism;
				// Algorithm entries with mode 2 take the key's IV as the mechanism parameter. The
				// IV is pinned first so that its address can be placed in the native structure.
				if (AlgInfo.Mode == 2)
				{
					SetMechanismParameter((FKey as TElPKCS11CryptoKey).IV);
					FMechanism.pParameter =
					    Marshal.UnsafeAddrOfPinnedArrayElement(FMechanismParameter, 0);
					FMechanism.ulParameterLen = (uint)(FMechanismParameter?.Length ?? 0);
				}
				else
				{
					FMechanism.pParameter = SBDynStruct.__Global.NullPtr();
					FMechanism.ulParameterLen = 0;
				}
			}
			else if (((FOperation == TSBPKCS11CryptoContextOperation.ccoEncrypt) || (FOperation == TSBPKCS11CryptoContextOperation.ccoDecrypt)) &&
			    (FContextType == TSBPKCS11CryptoContextType.cctPKICrypto))
			{
				// Encryption uses the public part of the key when the key can supply one, and
				// falls back to the key as given when GetPublic returns null.
				if (FOperation == TSBPKCS11CryptoContextOperation.ccoEncrypt)
				{
					tmpKey = (FKey as TElPKCS11CryptoKey).GetPublic();
					if (tmpKey == null)
						tmpKey = FKey;

					if (tmpKey != FKey)
					{
						FKey = tmpKey;
						FReleaseKeyObject = true;
					}

					FActualKeyHandle = (tmpKey as TElPKCS11CryptoKey).FHandle;
					FReleaseKeyHandle = false;
				}

				// IsPSS is still false on this path, so the lookup always passes false.
				config = PKCS11AlgorithmConverter().Find(FAlgorithm, FMode, 
				    1, IsPSS);

				if (config < 0)
					throw new EElPKCS11CryptoProviderError(88081, 
					    Algorithm, "Unsupported algorithm ({0})", Algorithm);

				AlgInfo = PKCS11AlgorithmConverter()[config];

				FMechanism.mechanism = AlgInfo.Mechanism;
				FMechanism.pParameter = SBDynStruct.__Global.NullPtr();
				FMechanism.ulParameterLen = 0;
			}
			else if (FOperation == TSBPKCS11CryptoContextOperation.ccoHash)
			{
				// Hash mechanisms are looked up with class 7 and mode 0.
				config = PKCS11AlgorithmConverter().Find(FAlgorithm, 0, 7, false);

				if (config < 0)
					throw new EElPKCS11CryptoProviderError(88081, 
					    Algorithm, "Unsupported algorithm ({0})", Algorithm);

				AlgInfo = PKCS11AlgorithmConverter()[config];

				FMechanism.mechanism = AlgInfo.Mechanism;
				FMechanism.ulParameterLen = 0;
				FMechanism.pParameter = SBDynStruct.__Global.NullPtr();

				// A MAC uses the key handle directly only when the key is a generic secret; for
				// any other key the handle is 0.
				if (SBConstants.__Global.IsMACAlgorithm(FAlgorithm))
				{
					if ((FKey as TElPKCS11CryptoKey).IsGenericSecret())
					{
						FActualKeyHandle = (FKey as TElPKCS11CryptoKey).FHandle;
						FReleaseKeyHandle = false;
					}
					else
					{
						FActualKeyHandle = 0;
						FReleaseKeyHandle = false;
					}
				}
			}
		}

		protected internal int GetUsedHashFunction()
		{
			int result = FHashAlgorithm;
			return result;
		}

		/// <summary>
		/// An OID set explicitly through the context property wins; an empty or missing OID falls
		/// back to the OID of FHashAlgorithm.
		/// </summary>
		protected internal byte[] GetUsedHashFunctionOID()
		{
			byte[] result = (FHashFuncOID?.Length ?? 0) > 0 ? SBBufferUtils.__Global.CloneArray(FHashFuncOID) : SBConstants.__Global.GetOIDByHashAlgorithm(GetUsedHashFunction());
			return result;
		}

		/// <summary>
		/// Linear search over the module's open sessions for FSessionHandle; throws 88104 when none
		/// matches.
		/// </summary>
		protected internal TElPKCS11SessionInfo GetSession()
		{
			TElPKCS11SessionInfo result = null;
			TElPKCS11Module module = GetModule();

			for (int i = 0; i < module.SessionCount; i++)
			{
				if (module[i].Handle == FSessionHandle)
				{
					result = module[i];
					break;
				}
			}
			if (result == null)
				throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
			return result;
		}

		/// <summary>
		/// Default salt size is 32, the MGF algorithm is 513, the label is empty, and no mechanism
		/// exists yet. Init must run last because it reads these fields and may override them from
		/// Params.
		/// </summary>
		public TElPKCS11CryptoContext(int Algorithm, int Mode, TElCustomCryptoKey Key, TSBPKCS11CryptoContextOperation Operation, TElCustomCryptoProvider Prov, TElCPParameters Params)
		{
			FKey = Key;
			FAlgorithm = Algorithm;
			FOperation = Operation;
			FProvider = Prov;
			FSessionHandle = ((TElPKCS11CryptoProvider)Prov).FSessionHandle;
			FMode = Mode;
			FUseAlgorithmPrefix = true;
			FActualKeyHandle = 0;
			FReleaseKeyHandle = false;
			FReleaseKeyObject = false;
			FOperationDone = false;
			FOperationResult = -1;
			FSpecSignMechanism = -1;
			FMechanism = null;
			FSaltSize = 32;
			FMGFAlgorithm = 513;
			SBUtils.__Global.SetLength(ref FStrLabel, 0);

			Init(Params);
		}

		/// <summary>
		/// Same as the other constructor, except that the algorithm is resolved from AlgOID.
		/// </summary>
		public TElPKCS11CryptoContext(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TSBPKCS11CryptoContextOperation Operation, TElCustomCryptoProvider Prov, TElCPParameters Params)
		{
			int algid = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);

			FKey = Key;
			FAlgorithm = algid;
			FOperation = Operation;
			FProvider = Prov;
			FSessionHandle = ((TElPKCS11CryptoProvider)Prov).FSessionHandle;
			FMode = Mode;
			FUseAlgorithmPrefix = true;
			FActualKeyHandle = 0;
			FReleaseKeyHandle = false;
			FReleaseKeyObject = false;
			FOperationDone = false;
			FOperationResult = -1;
			FSpecSignMechanism = -1;
			FMechanism = null;
			FSaltSize = 32;
			FMGFAlgorithm = 513;
			SBUtils.__Global.SetLength(ref FStrLabel, 0);

			Init(Params);
		}

		/// <summary>
		/// The temporary key object is removed while the session is still held. ReleaseSession sits
		/// in finally, so the session taken in Init is released even if an earlier cleanup step
		/// throws.
		/// </summary>
		public override void Destroy()
		{
			try
			{
				if (FReleaseKeyHandle)
					GetSession().RemoveObjectByHandle(FActualKeyHandle);

				if (FReleaseKeyObject && (FKey != null))
					FKey.CryptoProvider.ReleaseKey(ref FKey);

				if ((FHashContext != null) && (FHashContext.CryptoProvider != null))
					FHashContext.CryptoProvider.ReleaseCryptoContext(ref FHashContext);

				if (FMechanismParameterPin.IsAllocated)
					FMechanismParameterPin.Free();

				if (FMechanism != null)
				{
					// FreeAndNil takes an object reference, so the mechanism goes through a
					// temporary variable and the nulled result is written back.
					object TempObj = FMechanism;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					FMechanism = (SB_CK_MECHANISM)TempObj;
				}
			}
			finally
			{
				((TElPKCS11CryptoProvider)FProvider).ReleaseSession();
			}
			base.Destroy();
		}

		/// <summary>
		/// Key bytes plus one, regardless of InSize. For example, a 2048-bit key gives 256 + 1 =
		/// 257, and a context with no key gives 1.
		/// </summary>
		public override long EstimateOutputSize(long InSize)
		{
			long result = ((long)(GetKeySize()) >> 3) + 1;
			return result;
		}

		public override TElCustomCryptoContext Clone(TElCPParameters Params = null)
		{
			throw new EElPKCS11CryptoProviderError(88093, "Cannot clone a context");
		}

		/// <summary>
		/// Property IDs that are not recognised return Default. The stored label is returned as the
		/// same array, not as a copy.
		/// </summary>
		public override byte[] GetContextProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result;
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
				result = 
				    SBCryptoProvUtils.__Global.GetBufferFromBool(FUseAlgorithmPrefix);
			else
				if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
				result = SBConstants.__Global.GetOIDByAlgorithm(FHashAlgorithm);
			else
				if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
				result = 
				    SBCryptoProvUtils.__Global.GetBufferFromBool(FInputIsHash);
			else
				if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
				result = SBBufferUtils.__Global.CloneArray(FHashFuncOID);
			else
				if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE))
				result = 
				    SBCryptoProvUtils.__Global.GetBufferFromInteger(FSaltSize);
			else
				if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM))
				result = SBConstants.__Global.GetOIDByAlgorithm(FMGFAlgorithm);
			else
				if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_STR_LABEL))
				result = FStrLabel;
			else
				if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
			{
				// OAEP takes precedence over PSS, and when neither flag is set the scheme reported
				// is PKCS#1.
				if (FUseOAEP)
					result = (byte[])__Global.SB_ALGSCHEME_OAEP;
				else
					if (FUsePSS)
					result = (byte[])__Global.SB_ALGSCHEME_PSS;
				else
					result = (byte[])__Global.SB_ALGSCHEME_PKCS1;
			}
			else
				result = Default;

			return result;
		}

		/// <summary>
		/// Property IDs that are not recognised are ignored. This method does not rerun
		/// PrepareOperation, so changing the hash algorithm or the scheme after construction leaves
		/// the chosen mechanism as it is.
		/// </summary>
		public override void SetContextProp(byte[] PropID, byte[] Value)
		{
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
				FHashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Value, false);
			else
				if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
				FInputIsHash = 
				    SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			else
				if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
				FHashFuncOID = SBBufferUtils.__Global.CloneArray(Value);
			else
				if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
				FUseAlgorithmPrefix = 
				    SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			else
				if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE))
				FSaltSize = 
				    SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			else
				if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM))
				FMGFAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Value, false);
			else
				if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_STR_LABEL))
				FStrLabel = SBBufferUtils.__Global.CloneArray(Value);
			else
				if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
			{
				// Only the three scheme values are accepted; any other value throws 88083 with the
				// value rendered as text.
				if (SBBufferUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_PKCS1))
				{
					FUseOAEP = false;
					FUsePSS = false;
				}
				else
					if (SBBufferUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_OAEP))
				{
					FUseOAEP = true;
					FUsePSS = false;
				}
				else
					if (SBBufferUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_PSS))
				{
					FUseOAEP = false;
					FUsePSS = true;
				}
				else
					throw new EElPKCS11CryptoProviderError(88083, 
					    "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(Value));
			}
		}

		/// <summary>
		/// Makes two lookups in the converter: the plain mechanism for the algorithm (class 4), and
		/// the combined signature mechanism for the algorithm together with the hash. Each result
		/// is kept only if the session's slot lists that mechanism, so either output can remain
		/// null.
		/// </summary>
		internal void FindAlgorithmInfos(int Algorithm, int HashAlgorithm, ref TElPKCS11AlgorithmInfo GeneralAlgInfo, ref TElPKCS11AlgorithmInfo SpecificAlgInfo)
		{
			int i, config;
			TElPKCS11SessionInfo tmp_session = 
			    ((TElPKCS11CryptoProvider)FProvider).FModule.GetSessionByHandle(FSessionHandle);
			// The session must still exist; the outputs are cleared only after this check, so they
			// keep their previous values when the check throws.
			if (tmp_session == null)
				throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
			GeneralAlgInfo = null;
			SpecificAlgInfo = null;

			config = PKCS11AlgorithmConverter().Find(Algorithm, 0, 
			    4, FUsePSS);
			if (config >= 0)
			{
				for (i = 0; i < tmp_session.Slot.SupportedPKCS11MechanismCount; i++)
				{
					if (PKCS11AlgorithmConverter()[config].Mechanism == tmp_session.Slot.get_SupportedPKCS11Mechanisms(i))
					{
						GeneralAlgInfo = PKCS11AlgorithmConverter()[config];
						break;
					}
				}
			}

			config = PKCS11AlgorithmConverter().FindSignatureAlgorithmInfo(Algorithm, FHashAlgorithm, FUsePSS);
			if (config >= 0)
			{
				for (i = 0; i < tmp_session.Slot.SupportedPKCS11MechanismCount; i++)
				{
					if (PKCS11AlgorithmConverter()[config].Mechanism == tmp_session.Slot.get_SupportedPKCS11Mechanisms(i))
					{
						SpecificAlgInfo = PKCS11AlgorithmConverter()[config];
						break;
					}
				}
			}
		}

		/// <summary>
		/// Throws 88105 when the provider is not a PKCS#11 provider or has no module loaded.
		/// </summary>
		internal TElPKCS11Module GetModule()
		{
			TElPKCS11Module result = null;

			if (FProvider is TElPKCS11CryptoProvider && ((TElPKCS11CryptoProvider)FProvider).FModule != null)
				result = ((TElPKCS11CryptoProvider)FProvider).FModule;

			if (result == null)
				throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found");

			return result;
		}

		/// <summary>
		/// Shortcut to the shared converter that maps algorithm identifiers to PKCS#11 mechanisms.
		/// </summary>
		private static TElPKCS11AlgorithmConverter PKCS11AlgorithmConverter()
		{
			return SBPKCS11Base.__Global.PKCS11AlgorithmConverter();
		}
	}
}
