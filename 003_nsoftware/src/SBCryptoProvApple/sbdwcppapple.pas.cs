/*
 * Exposes platform key operations (sign, verify, encrypt, decrypt) through the generic external
 * crypto provider interface, and accepts only keys whose normalized algorithm constant is 29697.
 * Every key, object and context it creates is recorded in one of three lists guarded by a single
 * critical section. Those entries are freed when the caller releases them, when the one open key
 * container is released for good, or in Deinit. Operations follow Init, Update, Final: Init checks
 * key ownership and support, Update only buffers input in the context, and Final runs the whole
 * operation once and copies the stored result out. DetermineEncryptionAlgorithm and
 * DetermineSignatureAlgorithm turn scheme, hash and MGF parameters into an algorithm handle, which
 * IsOperationSupported checks against the key's private or public reference.
 */
using System;
using SBCryptoProv;
using SBLists;
using SBThreading;
using SBUtils;
using SBAppleCommon;
using SBConstants;
using SBTypes;
using SBBufferUtils;
using SBStringList;
using SBStrUtils;
using SBCryptoProvManager;

namespace SBCryptoProvApple
{
	/// <summary>
	/// At most one key container is held open at a time. Hashing, random generation and container
	/// creation or deletion are rejected with exceptions, while algorithm class and property
	/// queries fall through to a provider manager.
	/// </summary>
	public class TElAppleCryptoProvider : SBCryptoProv.TElExternalCryptoProvider
	{
		/// <summary>
		/// The currently open container. OpenKeyContainer returns it again when the requested ID
		/// matches case-insensitively; otherwise it releases it and replaces it.
		/// </summary>
		protected internal TElCustomCryptoKeyContainer FContainer;
		/// <summary>
		/// Contexts created by the Init methods. ReleaseCryptoContext removes single entries and
		/// ClearContexts frees them all.
		/// </summary>
		protected internal ArrayList FContexts;
		/// <summary>
		/// Keys made by CreateKey and CloneKey. FindKey searches here, and every entry is freed
		/// when the container is finally released or in Deinit.
		/// </summary>
		protected internal ArrayList FKeys;
		/// <summary>
		/// Objects made by CreateObject and CloneObject. They are freed together with the keys when
		/// the container is finally released.
		/// </summary>
		protected internal ArrayList FObjects;
		/// <summary>
		/// Guards the three lists and FContainer. It is created in Init and freed in Deinit, so no
		/// locking member can run before Init or after Deinit.
		/// </summary>
		protected internal TElCriticalSection FLock;

        /// <summary>
        /// Factory descriptor for this provider type, kept as the single static Instance and handed
        /// out by GetMetaClass.
        /// </summary>
        public new class MetaClass : SBCryptoProv.TElExternalCryptoProvider.MetaClass
        {
			new public static readonly TElAppleCryptoProvider.MetaClass Instance;

			static MetaClass()
            {
				Instance = new TElAppleCryptoProvider.MetaClass();
            }
            protected internal MetaClass()
            {
            }
            public override System.Type ActualType()
            {
                return typeof(TElAppleCryptoProvider);
            }
            public override void SetAsDefault()
            {
                // Forwards to the static RegisterMetaClass with this singleton descriptor.
                TElAppleCryptoProvider.RegisterMetaClass(this);
            }
            public override object @new()
            {
                return new TElAppleCryptoProvider();
            }
            public override object @new(TElCustomCryptoProviderOptions Options)
            {
                return new TElAppleCryptoProvider(Options);
            }
		}

		/// <summary>
		/// Frees every tracked context under the lock and then empties the list. Each slot is set
		/// to null before its object is freed, so the list never points at a freed context while
		/// the loop runs.
		/// </summary>
		protected internal void ClearContexts() {
			FLock.Acquire();
			try {
				int I;
				TElCustomCryptoContext Obj;
				// Bounds trace: with 3 contexts, stop is 2 and then becomes 3, so the do-while
				// body runs for I = 0, 1, 2. With none, stop is -1, the if fails, and only Clear
				// runs.
				int stop = FContexts.Count - 1;
				I = 0;
				if (I <= stop)
                {
					stop ++;
					do  {
						Obj = FContexts[I] as TElCustomCryptoContext;
						FContexts[I] = null;
						{
							object __tmpref65 = (object) Obj;
							SBUtils.__Global.FreeAndNil(ref __tmpref65);
							Obj = (TElCustomCryptoContext) __tmpref65;
						}
						I ++;
					}
					while (!(I == stop));
				}
				// Empties the list after the loop so Count drops to 0 and later adds start from
				// index 0.
				FContexts.Clear();
			}
			finally { FLock.Release(); }
		}

		/// <summary>
		/// Same free-then-clear pattern as ClearContexts, applied to keys. Any key reference a
		/// caller still holds becomes stale.
		/// </summary>
		protected internal void ClearKeys() {
			FLock.Acquire();
			try {
				int I;
				TElCustomCryptoKey Obj;
				int stop66 = FKeys.Count - 1;
				I = 0;
				if (I <= stop66)
                {
					stop66 ++;
					do  {
						Obj = FKeys[I] as TElCustomCryptoKey;
						FKeys[I] = null;
						{
							object __tmpref67 = (object) Obj;
							SBUtils.__Global.FreeAndNil(ref __tmpref67);
							Obj = (TElCustomCryptoKey) __tmpref67;
						}
						I ++;
					}
					while (!(I == stop66));
				}
				FKeys.Clear();
			}
			finally { FLock.Release(); }
		}

		/// <summary>
		/// Same free-then-clear pattern, applied to tracked objects.
		/// </summary>
		protected internal void ClearObjects() {
			FLock.Acquire();
			try {
				int I;
				TElCustomCryptoObject Obj;
				int stop68 = FObjects.Count - 1;
				I = 0;
				if (I <= stop68)
                {
					stop68 ++;
					do  {
						Obj = FObjects[I] as TElCustomCryptoObject;
						FObjects[I] = null;
						{
							object __tmpref69 = (object) Obj;
							SBUtils.__Global.FreeAndNil(ref __tmpref69);
							Obj = (TElCustomCryptoObject) __tmpref69;
						}
						I ++;
					}
					while (!(I == stop68));
				}
				FObjects.Clear();
			}
			finally { FLock.Release(); }
		}

		/// <summary>
		/// Returns SB_NULL for anything it cannot map, and callers treat SB_NULL as unsupported.
		/// Only the key algorithm 29697 qualifies. An empty or PKCS1 scheme selects PKCS#1
		/// encryption, OAEP selects a variant chosen by the hash, and every other scheme returns
		/// SB_NULL.
		/// </summary>
		protected internal IntPtr DetermineEncryptionAlgorithm(TElCustomCryptoKey Key, TElCPParameters Params) {
			IntPtr Result = new IntPtr();
			byte[] Sch;
			int HashAlgorithm;
			Result = __Global.SB_NULL;
			// The cast throws if Key is not a TElAppleCryptoKey. IsOperationSupported checks the
			// type before calling here.
			if ((((TElAppleCryptoKey)Key)).Algorithm != 29697) {
				return Result;
			}

			// Null Params behaves exactly like an absent scheme, so the PKCS#1 branch is chosen.
			if (Params == null) {
				Sch = SBUtils.__Global.EmptyArray();
			}
			else {
				Sch = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME);
			}

			// An empty scheme value defaults to PKCS#1 rather than being rejected.
			if ((Sch != null ? Sch.Length : 0) == 0 || SBBufferUtils.__Global.CompareContent(Sch, SBCryptoProv.__Global.SB_ALGSCHEME_PKCS1)) {
				Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSAEncryptionPKCS1();
			}
			else if (SBBufferUtils.__Global.CompareContent(Sch, SBCryptoProv.__Global.SB_ALGSCHEME_OAEP)) {
				if (Params == null) {
					Sch = SBUtils.__Global.EmptyArray();
				}
				else {
					// The context parameter takes precedence, and the key's own hash property is
					// used only when the context gives none.
					Sch = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM);
				}

				if ((Sch != null ? Sch.Length : 0) == 0) {
					Sch = Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, null);
				}

				// OAEP without any hash, from either Params or the key, cannot be mapped and
				// yields SB_NULL.
				if ((Sch != null ? Sch.Length : 0) == 0) {
					return Result;
				}

				// Only five hash constants map to OAEP handles. Any other value, for example
				// 28930, falls to default and returns SB_NULL.
				HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Sch);
				switch (HashAlgorithm) {
					case 28929: {
						Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSAEncryptionOAEPSHA1();
						break;
					}

					case 28935: {
						Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSAEncryptionOAEPSHA224();
						break;
					}

					case 28932: {
						Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSAEncryptionOAEPSHA256();
						break;
					}

					case 28933: {
						Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSAEncryptionOAEPSHA384();
						break;
					}

					case 28934: {
						Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSAEncryptionOAEPSHA512();
						break;
					}
					default: {
						return Result;
					}
				}
			}
			else {
				return Result;
			}

			return Result;
		}

		/// <summary>
		/// Returns SB_NULL unless the parameters map to a known digest-signature handle. The hash
		/// is resolved first (Params, then key property) and the scheme second: empty or PKCS1
		/// selects PKCS#1 v1.5, PSS additionally needs an MGF, and key algorithm 29701 or any other
		/// key algorithm leaves SB_NULL.
		/// </summary>
		protected internal IntPtr DetermineSignatureAlgorithm(TElCustomCryptoKey Key, TElCPParameters Params) {
			IntPtr Result = new IntPtr();
			int HashAlgId;
			int SigAlgId;
			byte[] Tmp;
			Result = __Global.SB_NULL;
			switch (Key.Algorithm)
            {
				case 29697: {
					if (Params == null) {
						Tmp = SBUtils.__Global.EmptyArray();
					}
					else {
						Tmp = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM);
					}

					if ((Tmp != null ? Tmp.Length : 0) == 0) {
						Tmp = Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, null);
					}

					if ((Tmp != null ? Tmp.Length : 0) == 0) {
						return Result;
					}

					// The hash is resolved before the scheme is read, so a missing hash gives
					// SB_NULL even on the PSS path.
					HashAlgId = SBConstants.__Global.GetHashAlgorithmByOID(Tmp);
					if (Params == null) {
						Tmp = SBUtils.__Global.EmptyArray();
					}
					else {
						Tmp = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME);
					}

					// As with encryption, an absent scheme defaults to PKCS#1 v1.5.
					if ((Tmp != null ? Tmp.Length : 0) == 0 || SBBufferUtils.__Global.CompareContent(Tmp, SBCryptoProv.__Global.SB_ALGSCHEME_PKCS1)) {
						switch (HashAlgId) {
							case 28929: {
								Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSASignatureDigestPKCS1v15SHA1();
								break;
							}

							case 28935: {
								Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSASignatureDigestPKCS1v15SHA224();
								break;
							}

							case 28932: {
								Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSASignatureDigestPKCS1v15SHA256();
								break;
							}

							case 28933: {
								Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSASignatureDigestPKCS1v15SHA384();
								break;
							}

							case 28934: {
								Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSASignatureDigestPKCS1v15SHA512();
								break;
							}
							default: {
								return Result;
							}
						}
					}
					else if (SBBufferUtils.__Global.CompareContent(Tmp, SBCryptoProv.__Global.SB_ALGSCHEME_PSS)) {
						if (Params == null) {
							Tmp = SBUtils.__Global.EmptyArray();
						}
						else {
							// The MGF comes from Params first and falls back to the key property.
							// Without either, PSS cannot be chosen.
							Tmp = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM);
						}

						if ((Tmp != null ? Tmp.Length : 0) == 0) {
							Tmp = Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null);
						}

						if ((Tmp != null ? Tmp.Length : 0) == 0) {
							return Result;
						}

						// Only constant 513 consults HashAlgId. Cases 514 to 518 fix the digest
						// from the MGF constant alone; for example, MGF 516 with hash 28929 still
						// yields the PSS SHA256 handle.
						SigAlgId = SBConstants.__Global.GetAlgorithmByOID(Tmp, false);
						switch (SigAlgId) {
							case 513: {
								switch (HashAlgId) {
									case 28929: {
										Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSASignatureDigestPSSSHA1();
										break;
									}

									case 28935: {
										Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSASignatureDigestPSSSHA224();
										break;
									}

									case 28932: {
										Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSASignatureDigestPSSSHA256();
										break;
									}

									case 28933: {
										Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSASignatureDigestPSSSHA384();
										break;
									}

									case 28934: {
										Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSASignatureDigestPSSSHA512();
										break;
									}
									default: {
										return Result;
									}
								}
								break;
							}

							case 514: {
								Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSASignatureDigestPSSSHA1();
								break;
							}

							case 515: {
								Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSASignatureDigestPSSSHA224();
								break;
							}

							case 516: {
								Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSASignatureDigestPSSSHA256();
								break;
							}

							case 517: {
								Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSASignatureDigestPSSSHA384();
								break;
							}

							case 518: {
								Result = SBAppleCommon.__Global.SB_kSecKeyAlgorithmRSASignatureDigestPSSSHA512();
								break;
							}
							default: {
								return Result;
							}
						}
					}
					else {
						return Result;
					}

					break;
				}

				// Accepted as a key algorithm here but mapped to nothing, so Result stays SB_NULL.
				case 29701: {
					break;
				}
			}
			return Result;
		}

		/// <summary>
		/// Uses the manager assigned to this provider when there is one, otherwise the process-wide
		/// default. Used for algorithm queries this provider does not answer itself.
		/// </summary>
		protected internal TElCustomCryptoProviderManager FindCryptoProviderManager() {
			TElCustomCryptoProviderManager Result = null;
			if (FCryptoProviderManager != null) {
				Result = FCryptoProviderManager;
			}
			else {
				Result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
			}

			return Result;
		}

		/// <summary>
		/// Returns the first tracked key whose KeyHandle matches case-insensitively, or null. The
		/// early return inside try still runs finally, so the lock is released on both paths.
		/// </summary>
		protected internal TElCustomCryptoKey FindKey(string KeyHandle) {
			TElCustomCryptoKey Result = null;
			FLock.Acquire();
			try {
				int I;
				TElCustomCryptoKey Key;
				int stop70 = FKeys.Count - 1;
				I = 0;
				if (I <= stop70)
                {
					stop70 ++;
					do  {
						Key = FKeys[I] as TElCustomCryptoKey;
						if (SBStrUtils.__Global.StringEqualsIgnoreCase(Key.KeyHandle, KeyHandle)) {
							Result = Key;
							return Result;
						}

						I ++;
					}
					while (!(I == stop70));
				}
				Result = null;
			}
			finally { FLock.Release(); }
			return Result;
		}

		/// <summary>
		/// The base is initialised first, then the lock and lists are created. Every other member
		/// that locks or touches a list needs this to have run.
		/// </summary>
		public override void Init() {
			base.Init();
			FLock = new TElCriticalSection();
			FContexts = new ArrayList();
			FKeys = new ArrayList();
			FObjects = new ArrayList();
		}

		/// <summary>
		/// Frees contexts, objects and keys, in that order, together with their lists. It then
		/// closes and frees any container, releases and frees the lock, and finally calls the base.
		/// </summary>
		public override void Deinit() {
			FLock.Acquire();
			try {
				// ClearContexts acquires FLock again on the same thread while Deinit already holds
				// it, so the lock must allow re-entry.
				ClearContexts();
				{
					object __tmpref71 = (object) FContexts;
					SBUtils.__Global.FreeAndNil(ref __tmpref71);
					FContexts = (ArrayList) __tmpref71;
				}

				ClearObjects();
				{
					object __tmpref72 = (object) FObjects;
					SBUtils.__Global.FreeAndNil(ref __tmpref72);
					FObjects = (ArrayList) __tmpref72;
				}

				ClearKeys();
				{
					object __tmpref73 = (object) FKeys;
					SBUtils.__Global.FreeAndNil(ref __tmpref73);
					FKeys = (ArrayList) __tmpref73;
				}

				// Close errors are swallowed so the container is still freed and teardown
				// continues.
				if (FContainer != null)
                {
					try {
						((TElAppleCryptoKeyContainer)FContainer).Close(null);
					}
					catch (Exception) {
					}
					{
						object __tmpref78 = (object) FContainer;
						SBUtils.__Global.FreeAndNil(ref __tmpref78);
						FContainer = (TElCustomCryptoKeyContainer) __tmpref78;
					}
				}
			}
			finally { FLock.Release(); }
			{
				// The lock is freed only after the finally block has released it; freeing it
				// inside the try would leave nothing to release.
				object __tmpref79 = (object) FLock;
				SBUtils.__Global.FreeAndNil(ref __tmpref79);
				FLock = (TElCriticalSection) __tmpref79;
			}

			base.Deinit();
		}

		/// <summary>
		/// Copying a provider is rejected outright.
		/// </summary>
		public override TElCustomCryptoProvider Clone() {
			throw new EElAppleCryptoProviderError(88066, "Feature not available");
		}

		/// <summary>
		/// No default instance is offered; callers always get null.
		/// </summary>
		public override TElCustomCryptoProvider GetDefaultInstance() {
			TElCustomCryptoProvider Result = null;
			return Result;
		}

		public static void SetAsDefault() {
			RegisterMetaClass(TElAppleCryptoProvider.MetaClass.Instance);
		}

		public override byte[] GetProviderProp(byte[] PropID, byte[] Default = null) {
			byte[] Result = null;
			Result = base.GetProviderProp(PropID, Default);
			return Result;
		}

		public override void SetProviderProp(byte[] PropID, byte[] Value) {
			base.SetProviderProp(PropID, Value);
		}

		/// <summary>
		/// Mode is ignored. The constant is normalized first, so any value
		/// NormalizeAlgorithmConstant maps to 29697 is accepted too.
		/// </summary>
		public override bool IsAlgorithmSupported(int Algorithm, int Mode) {
			bool Result = false;
			Algorithm = SBConstants.__Global.NormalizeAlgorithmConstant(Algorithm);
			if (Algorithm != 29697) {
				return Result;
			}

			Result = true;
			return Result;
		}

		/// <summary>
		/// The OID is converted with the flag set to true and then handled by the integer overload;
		/// AlgParams plays no part.
		/// </summary>
		public override bool IsAlgorithmSupported(byte[] AlgOID, byte[] AlgParams, int Mode) {
			bool Result = false;
			Result = IsAlgorithmSupported(SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), Mode);
			return Result;
		}

		/// <summary>
		/// Algorithm and Mode are not consulted. The answer depends on the key's type, its own
		/// algorithm and Params. Sign (4) and decrypt (2) are checked against the private key
		/// reference, verify (6) and encrypt (1) against the public one, and any other operation
		/// returns false.
		/// </summary>
		public override bool IsOperationSupported(int Operation, int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params) {
			bool Result = false;
			IntPtr SignatureAlgorithm = new IntPtr();
			SB_SecKeyOperationType KeyOp = new SB_SecKeyOperationType();
			if (!(Key is TElAppleCryptoKey)) {
				Result = false;
				return Result;
			}

			// Operation 11 is accepted for any key of this provider's key type, without asking the
			// platform.
			if (Operation == 11) {
				Result = true;
				return Result;
			}

			// A null handle from the mapping means no platform algorithm fits, so the platform is
			// not queried.
			if (Operation == 4) {
				KeyOp = SB_SecKeyOperationType.kSecKeyOperationTypeSign;
				SignatureAlgorithm = DetermineSignatureAlgorithm(Key, Params);
				if (SignatureAlgorithm == __Global.SB_NULL) {
					Result = false;
					return Result;
				}

				// The final answer comes from the platform check of this key reference, operation
				// type and algorithm handle.
				Result = SBAppleCommon.__Global.SB_SecKeyIsAlgorithmSupported(((TElAppleCryptoKey)Key).PrivateKeyRef, KeyOp, SignatureAlgorithm);
			}
			else if (Operation == 6) {
				KeyOp = SB_SecKeyOperationType.kSecKeyOperationTypeVerify;
				SignatureAlgorithm = DetermineSignatureAlgorithm(Key, Params);
				if (SignatureAlgorithm == __Global.SB_NULL) {
					Result = false;
					return Result;
				}

				Result = SBAppleCommon.__Global.SB_SecKeyIsAlgorithmSupported(((TElAppleCryptoKey)Key).PublicKeyRef, KeyOp, SignatureAlgorithm);
			}
			else if (Operation == 1) {
				KeyOp = SB_SecKeyOperationType.kSecKeyOperationTypeEncrypt;
				SignatureAlgorithm = DetermineEncryptionAlgorithm(Key, Params);
				if (SignatureAlgorithm == __Global.SB_NULL) {
					Result = false;
					return Result;
				}

				Result = SBAppleCommon.__Global.SB_SecKeyIsAlgorithmSupported(((TElAppleCryptoKey)Key).PublicKeyRef, KeyOp, SignatureAlgorithm);
			}
			else if (Operation == 2) {
				KeyOp = SB_SecKeyOperationType.kSecKeyOperationTypeDecrypt;
				SignatureAlgorithm = DetermineEncryptionAlgorithm(Key, Params);
				if (SignatureAlgorithm == __Global.SB_NULL) {
					Result = false;
					return Result;
				}

				Result = SBAppleCommon.__Global.SB_SecKeyIsAlgorithmSupported(((TElAppleCryptoKey)Key).PrivateKeyRef, KeyOp, SignatureAlgorithm);
			}
			else {
				Result = false;
			}

			return Result;
		}

		/// <summary>
		/// Converts the OID with the flag set to true and defers to the integer overload, so the
		/// same key-driven rules apply.
		/// </summary>
		public override bool IsOperationSupported(int Operation, byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params) {
			bool Result = false;
			Result = IsOperationSupported(Operation, SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), Mode, Key, Params);
			return Result;
		}

		/// <summary>
		/// Returns class 3 for an algorithm this provider supports, checked with mode 0. Every
		/// other algorithm is answered by the provider manager.
		/// </summary>
		public override int GetAlgorithmClass(int Algorithm) {
			int Result = 0;
			if (IsAlgorithmSupported(Algorithm, 0)) {
				Result = 3;
			}
			else {
				Result = FindCryptoProviderManager().GetAlgorithmClass(Algorithm);
			}

			return Result;
		}

		/// <summary>
		/// OID form of the class query, with the same fallback to the manager.
		/// </summary>
		public override int GetAlgorithmClass(byte[] AlgOID, byte[] AlgParams) {
			int Result = 0;
			if (IsAlgorithmSupported(AlgOID, AlgParams, 0)) {
				Result = 3;
			}
			else {
				Result = FindCryptoProviderManager().GetAlgorithmClass(AlgOID, AlgParams);
			}

			return Result;
		}

		/// <summary>
		/// Properties are never answered locally; every query goes to the provider manager.
		/// </summary>
		public override byte[] GetAlgorithmProperty(int Algorithm, int Mode, byte[] PropID) {
			byte[] Result = null;
			Result = FindCryptoProviderManager().GetAlgorithmProperty(Algorithm, Mode, PropID);
			return Result;
		}

		public override byte[] GetAlgorithmProperty(byte[] AlgOID, byte[] AlgParams, int Mode, byte[] PropID) {
			byte[] Result = null;
			Result = FindCryptoProviderManager().GetAlgorithmProperty(AlgOID, AlgParams, Mode, PropID);
			return Result;
		}

		/// <summary>
		/// Containers cannot be created or deleted through this provider; both calls throw.
		/// </summary>
		public override TElCustomCryptoKeyContainer CreateKeyContainer(bool Persistent, string ID, TSBKeyContainerAccessMode AccessMode, TElCPParameters Params = null) {
			throw new EElAppleCryptoProviderError(88066, "Feature not available");
		}

		public override void DeleteKeyContainer(ref TElCustomCryptoKeyContainer KeyContainer) {
			throw new EElAppleCryptoProviderError(88066, "Feature not available");
		}

		/// <summary>
		/// Always reports exactly one container, whose ID is the empty string. The count is 1 even
		/// when IDList is null.
		/// </summary>
		public override int ListKeyContainers(TElStringList IDList, TElCPParameters Params = null) {
			int Result = 0;
			Result = 1;
			if (IDList != null) {
				IDList.Add(SBStrUtils.__Global.EmptyString);
			}

			return Result;
		}

		/// <summary>
		/// Paged form: only a page starting at 0 with room for at least one entry gets the single
		/// empty ID. StartIndex 1 or MaxCount 0 returns 0 and adds nothing.
		/// </summary>
		public override int ListKeyContainers(TElStringList IDList, int StartIndex, int MaxCount, TElCPParameters Params = null) {
			int Result = 0;
			if (StartIndex == 0 && MaxCount > 0) {
				Result = 1;
				if (IDList != null) {
					IDList.Add(SBStrUtils.__Global.EmptyString);
				}
			}
			else {
				Result = 0;
			}

			return Result;
		}

		/// <summary>
		/// A matching ID reuses FContainer after calling Acquire on it. A different ID releases the
		/// current container first, then opens a new one and stores it.
		/// </summary>
		public override TElCustomCryptoKeyContainer OpenKeyContainer(string ID, TSBKeyContainerAccessMode AccessMode, bool ReadOnly, TElCPParameters Params = null) {
			TElCustomCryptoKeyContainer Result = null;
			FLock.Acquire();
			try {
				if (FContainer != null)
                {
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(ID, FContainer.ID)) {
						((TElAppleCryptoKeyContainer)FContainer).Acquire();
						Result = FContainer;
						return Result;
					}

					// The field itself is passed by reference, and ReleaseKeyContainer always
					// nulls that reference, so FContainer is null after this call.
					ReleaseKeyContainer(ref FContainer);
				}

				Result = new TElAppleCryptoKeyContainer(this);
				try {
					((TElAppleCryptoKeyContainer)Result).Open(ID, AccessMode, ReadOnly, Params);
				}
				catch (Exception) {
					{
						object __tmpref80 = (object) Result;
						SBUtils.__Global.FreeAndNil(ref __tmpref80);
						Result = (TElCustomCryptoKeyContainer) __tmpref80;
					}

					// The half-opened container is freed before rethrowing, so FContainer stays
					// null and nothing is tracked after a failed open.
					throw;
				}

				FContainer = Result;
			}
			finally { FLock.Release(); }
			return Result;
		}

		/// <summary>
		/// Only the current container is handled; any other reference returns at once and is left
		/// untouched. When Release() returns false, only the caller's reference is cleared.
		/// </summary>
		public override void ReleaseKeyContainer(ref TElCustomCryptoKeyContainer KeyContainer) {
			if (KeyContainer != FContainer) {
				return;
			}

			FLock.Acquire();
			try {
				if (((TElAppleCryptoKeyContainer)FContainer).Release())
                {
					// On the final release the field is cleared, keys and objects are freed, and
					// closing is attempted. Errors in these steps are ignored, and the passed
					// container is then freed.
					FContainer = null;
					try {
						// Every key and object obtained from this provider becomes invalid once
						// the container goes away.
						ClearKeys();
						ClearObjects();
						((TElAppleCryptoKeyContainer)KeyContainer).Close(null);
					}
					catch (Exception) {
					}
					{
						object __tmpref82 = (object) KeyContainer;
						SBUtils.__Global.FreeAndNil(ref __tmpref82);
						KeyContainer = (TElCustomCryptoKeyContainer) __tmpref82;
					}
				}

				KeyContainer = null;
			}
			finally { FLock.Release(); }
		}

		/// <summary>
		/// Only keys this provider owns can be cloned. The clone is tracked so it is freed with the
		/// others.
		/// </summary>
		public override TElCustomCryptoKey CloneKey(TElCustomCryptoKey Key) {
			TElCustomCryptoKey Result = null;
			if (!OwnsObject(Key)) {
				throw new EElAppleCryptoProviderError(88118, "Key does not originate from this key container object");
			}

			Result = Key.Clone(null);
			FLock.Acquire();
			try {
				FKeys.Add(Result);
			}
			finally { FLock.Release(); }
			return Result;
		}

		/// <summary>
		/// The normalized constant is both checked and stored in FAlgorithm, and the new key is
		/// tracked in FKeys.
		/// </summary>
		public override TElCustomCryptoKey CreateKey(int Algorithm, int Mode, TElCPParameters Params = null) {
			TElCustomCryptoKey Result = null;
			Algorithm = SBConstants.__Global.NormalizeAlgorithmConstant(Algorithm);
			if (!IsAlgorithmSupported(Algorithm, Mode)) {
				throw new EElAppleCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
			}

			Result = new TElAppleCryptoKey(this);
			((TElAppleCryptoKey)Result).FAlgorithm = Algorithm;
			FLock.Acquire();
			try {
				FKeys.Add(Result);
			}
			finally { FLock.Release(); }
			return Result;
		}

		public override TElCustomCryptoKey CreateKey(byte[] AlgOID, byte[] AlgParams, TElCPParameters Params = null) {
			TElCustomCryptoKey Result = null;
			if (!IsAlgorithmSupported(AlgOID, AlgParams, 0)) {
				throw new EElAppleCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			}

			Result = new TElAppleCryptoKey(this);
			((TElAppleCryptoKey)Result).FAlgorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, false);
			FLock.Acquire();
			try {
				FKeys.Add(Result);
			}
			finally { FLock.Release(); }
			return Result;
		}

		public override TElCustomCryptoKey DecryptKey(byte[] EncKey, int EncKeyStartIndex, int EncKeySize, byte[] EncKeyAlgOID, byte[] EncKeyAlgParams, TElCustomCryptoKey Key, byte[] KeyAlgOID, byte[] KeyAlgParams, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			throw new EElAppleCryptoProviderError(88066, "Feature not available");
		}

		public override void DeleteKey(ref TElCustomCryptoKey Key) {
			throw new EElAppleCryptoProviderError(88066, "Feature not available");
		}

		/// <summary>
		/// Keys this provider does not own are ignored silently here, whereas ReleaseObject throws
		/// for foreign objects. An owned key is removed from tracking, then freed, and the caller's
		/// reference is set to null.
		/// </summary>
		public override void ReleaseKey(ref TElCustomCryptoKey Key) {
			if (!OwnsObject(Key)) {
				return;
			}

			FLock.Acquire();
			try {
				FKeys.Remove(Key);
				{
					object __tmpref87 = (object) Key;
					SBUtils.__Global.FreeAndNil(ref __tmpref87);
					Key = (TElCustomCryptoKey) __tmpref87;
				}
			}
			finally { FLock.Release(); }
		}

		/// <summary>
		/// Foreign objects are rejected with 88121. An owned object's clone is tracked like any
		/// other object.
		/// </summary>
		public override TElCustomCryptoObject CloneObject(TElCustomCryptoObject Obj) {
			TElCustomCryptoObject Result = null;
			if (!OwnsObject(Obj)) {
				throw new EElAppleCryptoProviderError(88121, "Object was not acquired from this container");
			}

			Result = Obj.Clone(null);
			FLock.Acquire();
			try {
				FObjects.Add(Result);
			}
			finally { FLock.Release(); }
			return Result;
		}

		/// <summary>
		/// Creates an object bound to this provider and tracks it so it is freed when the container
		/// is released.
		/// </summary>
		public override TElCustomCryptoObject CreateObject(TElCPParameters Params = null) {
			TElCustomCryptoObject Result = null;
			Result = new TElAppleCryptoObject(this);
			FLock.Acquire();
			try {
				FObjects.Add(Result);
			}
			finally { FLock.Release(); }
			return Result;
		}

		public override void DeleteObject(ref TElCustomCryptoObject Obj) {
			throw new EElAppleCryptoProviderError(88066, "Feature not available");
		}

		/// <summary>
		/// Removes the object from tracking, frees it and sets the caller's reference to null.
		/// Objects from elsewhere throw.
		/// </summary>
		public override void ReleaseObject(ref TElCustomCryptoObject Obj) {
			if (!OwnsObject(Obj)) {
				throw new EElAppleCryptoProviderError(88121, "Object was not acquired from this container");
			}

			FLock.Acquire();
			try {
				FObjects.Remove(Obj);
				{
					object __tmpref93 = (object) Obj;
					SBUtils.__Global.FreeAndNil(ref __tmpref93);
					Obj = (TElCustomCryptoObject) __tmpref93;
				}
			}
			finally { FLock.Release(); }
		}

		/// <summary>
		/// The support check always passes mode 0 and operation 1, whatever Mode is given. The
		/// context is created with operation 1 and tracked until ReleaseCryptoContext.
		/// </summary>
		public override TElCustomCryptoContext EncryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			TElCustomCryptoContext Result = null;
			if (!OwnsObject(Key)) {
				throw new EElAppleCryptoProviderError(88075, "Invalid cryptographic provider");
			}

			if (!IsOperationSupported(1, Algorithm, 0, Key, Params)) {
				throw new EElAppleCryptoProviderError(88066, "Unsupported operation");
			}

			Result = new TElAppleCryptoContext(1, (TElAppleCryptoKey)Key, Params);
			FLock.Acquire();
			try {
				FContexts.Add(Result);
			}
			finally { FLock.Release(); }
			return Result;
		}

		/// <summary>
		/// OID form: converts with the flag set to false and defers to the integer overload.
		/// </summary>
		public override TElCustomCryptoContext EncryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			TElCustomCryptoContext Result = null;
			Result = EncryptInit(SBConstants.__Global.GetAlgorithmByOID(AlgOID, false), Mode, Key, Params, ProgressFunc, ProgressData);
			return Result;
		}

		/// <summary>
		/// Input is only buffered; no output is produced during update. A null OutBuffer is a size
		/// query answered with 1, and that input is not consumed.
		/// </summary>
		public override void EncryptUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			byte[] Buff;
			if (!(Context is TElAppleCryptoContext)) {
				throw new EElAppleCryptoProviderError(88074, "Invalid context");
			}

			if (Context.Provider != this) {
				throw new EElAppleCryptoProviderError(88075, "Invalid cryptographic provider");
			}

			if (OutBuffer == null) {
				OutSize = 1;
				return;
			}

			OutSize = 0;
			Buff = SBStrUtils.__Global.SBCopy(InBuffer, InStartIndex, InSize);
			// A context already finished by an earlier Final has its result reset, so new data
			// starts a fresh operation instead of extending the old one.
			if (((TElAppleCryptoContext)Context).IsFinished()) {
				((TElAppleCryptoContext)Context).ResetResult();
			}

			((TElAppleCryptoContext)Context).AppendData(Buff);
		}

		/// <summary>
		/// The whole buffered input is encrypted once; the result is cached in the context. Trace:
		/// a first call with Buffer null and a 256-byte result sets Size to 256. A second call with
		/// Size 256 copies the cached bytes without encrypting again. Size 100 throws 88080.
		/// </summary>
		public override void EncryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			int TmpSize = 0;
			byte[] Tmp;
			if (!(Context is TElAppleCryptoContext)) {
				throw new EElAppleCryptoProviderError(88074, "Invalid context");
			}

			if (Context.Provider != this) {
				throw new EElAppleCryptoProviderError(88075, "Invalid cryptographic provider");
			}

			if (!((TElAppleCryptoContext)Context).IsFinished()) {
				((TElAppleCryptoContext)Context).Encrypt();
			}

			Tmp = ((TElAppleCryptoContext)Context).GetResult();
			TmpSize = Tmp != null ? Tmp.Length : 0;
			if (Buffer == null) {
				Size = TmpSize;
			}
			else if (Size >= TmpSize) {
				Size = TmpSize;
				SBBufferUtils.__Global.SBMove(Tmp, 0, Buffer, StartIndex, TmpSize);
			}
			else {
				throw new EElAppleCryptoProviderError(88080, "Buffer too small");
			}
		}

		/// <summary>
		/// Decryption counterpart of EncryptInit, using operation 2, so the private key reference
		/// is what gets checked.
		/// </summary>
		public override TElCustomCryptoContext DecryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			TElCustomCryptoContext Result = null;
			if (!OwnsObject(Key)) {
				throw new EElAppleCryptoProviderError(88075, "Invalid cryptographic provider");
			}

			if (!IsOperationSupported(2, Algorithm, 0, Key, Params)) {
				throw new EElAppleCryptoProviderError(88066, "Unsupported operation");
			}

			Result = new TElAppleCryptoContext(2, (TElAppleCryptoKey)Key, Params);
			FLock.Acquire();
			try {
				FContexts.Add(Result);
			}
			finally { FLock.Release(); }
			return Result;
		}

		/// <summary>
		/// OID form: converts with the flag set to false and defers to the integer overload.
		/// </summary>
		public override TElCustomCryptoContext DecryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			TElCustomCryptoContext Result = null;
			Result = DecryptInit(SBConstants.__Global.GetAlgorithmByOID(AlgOID, false), Mode, Key, Params, ProgressFunc, ProgressData);
			return Result;
		}

		/// <summary>
		/// Buffers ciphertext exactly like EncryptUpdate, including the size-query answer of 1 and
		/// the reset of a finished context.
		/// </summary>
		public override void DecryptUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			byte[] Tmp;
			if (!(Context is TElAppleCryptoContext)) {
				throw new EElAppleCryptoProviderError(88074, "Invalid context");
			}

			if (Context.Provider != this) {
				throw new EElAppleCryptoProviderError(88075, "Invalid cryptographic provider");
			}

			if (OutBuffer == null) {
				OutSize = 1;
				return;
			}

			OutSize = 0;
			Tmp = SBStrUtils.__Global.SBCopy(InBuffer, InStartIndex, InSize);
			if (((TElAppleCryptoContext)Context).IsFinished()) {
				((TElAppleCryptoContext)Context).ResetResult();
			}

			((TElAppleCryptoContext)Context).AppendData(Tmp);
		}

		/// <summary>
		/// Decrypts once and serves the cached plaintext. A null Buffer reports the size, and a
		/// Size smaller than the result throws.
		/// </summary>
		public override void DecryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			int TmpSize = 0;
			byte[] Tmp;
			if (!(Context is TElAppleCryptoContext)) {
				throw new EElAppleCryptoProviderError(88074, "Invalid context");
			}

			if (Context.Provider != this) {
				throw new EElAppleCryptoProviderError(88075, "Invalid cryptographic provider");
			}

			if (!((TElAppleCryptoContext)Context).IsFinished()) {
				((TElAppleCryptoContext)Context).Decrypt();
			}

			Tmp = ((TElAppleCryptoContext)Context).GetResult();
			TmpSize = Tmp != null ? Tmp.Length : 0;
			if (Buffer == null) {
				Size = TmpSize;
			}
			else if (Size >= TmpSize) {
				Size = TmpSize;
				SBBufferUtils.__Global.SBMove(Tmp, 0, Buffer, StartIndex, TmpSize);
			}
			else {
				throw new EElAppleCryptoProviderError(88080, "Buffer too small");
			}
		}

		/// <summary>
		/// Only detached signatures are produced; Detached false is rejected with the same error as
		/// an unsupported algorithm.
		/// </summary>
		public override TElCustomCryptoContext SignInit(int Algorithm, TElCustomCryptoKey Key, bool Detached, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			TElCustomCryptoContext Result = null;
			if (!OwnsObject(Key)) {
				throw new EElAppleCryptoProviderError(88075, "Invalid cryptographic provider");
			}

			if (!Detached || !IsOperationSupported(4, Algorithm, 0, Key, Params)) {
				throw new EElAppleCryptoProviderError(88067, "Unsupported operation");
			}

			Result = new TElAppleCryptoContext(4, (TElAppleCryptoKey)Key, Params);
			FLock.Acquire();
			try {
				FContexts.Add(Result);
			}
			finally { FLock.Release(); }
			return Result;
		}

		/// <summary>
		/// OID form: converts with the flag set to false and defers to the integer overload.
		/// </summary>
		public override TElCustomCryptoContext SignInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, bool Detached, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			TElCustomCryptoContext Result = null;
			Result = SignInit(SBConstants.__Global.GetAlgorithmByOID(AlgOID, false), Key, Detached, Params, ProgressFunc, ProgressData);
			return Result;
		}

		/// <summary>
		/// Buffers data to be signed. As with the other update methods, a finished context is reset
		/// before new data is appended.
		/// </summary>
		public override void SignUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			byte[] Tmp;
			if (!(Context is TElAppleCryptoContext)) {
				throw new EElAppleCryptoProviderError(88074, "Invalid context");
			}

			if (Context.Provider != this) {
				throw new EElAppleCryptoProviderError(88075, "Invalid cryptographic provider");
			}

			if (OutBuffer == null) {
				OutSize = 1;
				return;
			}

			OutSize = 0;
			Tmp = SBStrUtils.__Global.SBCopy(InBuffer, InStartIndex, InSize);
			if (((TElAppleCryptoContext)Context).IsFinished()) {
				((TElAppleCryptoContext)Context).ResetResult();
			}

			((TElAppleCryptoContext)Context).AppendData(Tmp);
		}

		/// <summary>
		/// Signs once and caches the signature, so a size query followed by a real call returns the
		/// same bytes.
		/// </summary>
		public override void SignFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			byte[] Tmp;
			int TmpSize = 0;
			if (!(Context is TElAppleCryptoContext)) {
				throw new EElAppleCryptoProviderError(88074, "Invalid context");
			}

			if (Context.Provider != this) {
				throw new EElAppleCryptoProviderError(88075, "Invalid cryptographic provider");
			}

			if (!((TElAppleCryptoContext)Context).IsFinished()) {
				((TElAppleCryptoContext)Context).Sign();
			}

			Tmp = ((TElAppleCryptoContext)Context).GetResult();
			TmpSize = Tmp != null ? Tmp.Length : 0;
			if (Buffer == null) {
				Size = TmpSize;
			}
			else if (Size >= TmpSize) {
				Size = TmpSize;
				SBBufferUtils.__Global.SBMove(Tmp, 0, Buffer, StartIndex, Size);
			}
			else {
				throw new EElAppleCryptoProviderError(88080, "Buffer too small");
			}
		}

		/// <summary>
		/// The signature is copied and stored as the context's result before any data arrives. A
		/// null SigBuffer is rejected only after ownership and support have been checked.
		/// </summary>
		public override TElCustomCryptoContext VerifyInit(int Algorithm, TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			TElCustomCryptoContext Result = null;
			byte[] Sig;
			if (!OwnsObject(Key)) {
				throw new EElAppleCryptoProviderError(88075, "Invalid cryptographic provider");
			}

			if (!IsOperationSupported(6, Algorithm, 0, Key, Params)) {
				throw new EElAppleCryptoProviderError(88067, "Unsupported operation");
			}

			if (SigBuffer == null) {
				throw new EElAppleCryptoProviderError(88150, "Bad parameter");
			}

			Sig = SBStrUtils.__Global.SBCopy(SigBuffer, SigStartIndex, SigSize);
			Result = new TElAppleCryptoContext(6, (TElAppleCryptoKey)Key, Params);
			((TElAppleCryptoContext)Result).StoreResult(Sig);
			SBUtils.__Global.ReleaseArray(ref Sig);
			FLock.Acquire();
			try {
				FContexts.Add(Result);
			}
			finally { FLock.Release(); }
			return Result;
		}

		/// <summary>
		/// OID form: converts with the flag set to false and defers to the integer overload.
		/// </summary>
		public override TElCustomCryptoContext VerifyInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			TElCustomCryptoContext Result = null;
			Result = VerifyInit(SBConstants.__Global.GetAlgorithmByOID(AlgOID, false), Key, SigBuffer, SigStartIndex, SigSize, Params, ProgressFunc, ProgressData);
			return Result;
		}

		/// <summary>
		/// Unlike the other update methods this never resets the result, because the result holds
		/// the signature stored by VerifyInit.
		/// </summary>
		public override void VerifyUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			byte[] Tmp;
			if (!(Context is TElAppleCryptoContext)) {
				throw new EElAppleCryptoProviderError(88074, "Invalid context");
			}

			if (Context.Provider != this) {
				throw new EElAppleCryptoProviderError(88075, "Invalid cryptographic provider");
			}

			if (OutBuffer == null) {
				OutSize = 1;
				return;
			}

			OutSize = 0;
			Tmp = SBStrUtils.__Global.SBCopy(InBuffer, InStartIndex, InSize);
			((TElAppleCryptoContext)Context).AppendData(Tmp);
		}

		/// <summary>
		/// Returns whatever the context's Verify reports and leaves Buffer and Size untouched.
		/// </summary>
		public override int VerifyFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			int Result = 0;
			if (!(Context is TElAppleCryptoContext)) {
				throw new EElAppleCryptoProviderError(88074, "Invalid context");
			}

			if (Context.Provider != this) {
				throw new EElAppleCryptoProviderError(88075, "Invalid cryptographic provider");
			}

			Result = ((TElAppleCryptoContext)Context).Verify();
			return Result;
		}

		/// <summary>
		/// Hashing and random generation are not offered by this provider; every such entry point
		/// throws.
		/// </summary>
		public override TElCustomCryptoContext HashInit(int Algorithm, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			throw new EElAppleCryptoProviderError(88067, "Unsupported operation");
		}

		public override TElCustomCryptoContext HashInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			throw new EElAppleCryptoProviderError(88067, "Unsupported operation");
		}

		public override void HashUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			throw new EElAppleCryptoProviderError(88067, "Unsupported operation");
		}

		public override byte[] HashFinal(TElCustomCryptoContext Context, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) {
			throw new EElAppleCryptoProviderError(88067, "Unsupported operation");
		}

		public override void RandomInit(byte[] BaseData, int BaseStartIndex, int BaseDataSize, TElCPParameters Params = null) {
			throw new EElAppleCryptoProviderError(88067, "Unsupported operation");
		}

		public override void RandomSeed(byte[] Data, int DataStartIndex, int DataSize) {
			throw new EElAppleCryptoProviderError(88067, "Unsupported operation");
		}

		public override void RandomGenerate(ref byte[] Buffer, int StartIndex, int Size) {
			throw new EElAppleCryptoProviderError(88067, "Unsupported operation");
		}

		public override int RandomGenerate(int MaxValue) {
			throw new EElAppleCryptoProviderError(88067, "Unsupported operation");
		}

		/// <summary>
		/// Checks CryptoProvider here, while the update and final methods check Provider. The
		/// context is removed from tracking, freed and set to null for the caller.
		/// </summary>
		public override void ReleaseCryptoContext(ref TElCustomCryptoContext Context) {
			if (!(Context is TElAppleCryptoContext) || Context.CryptoProvider != this) {
				throw new EElAppleCryptoProviderError(88074, "Invalid context");
			}

			FLock.Acquire();
			try {
				FContexts.Remove(Context);
				{
					object __tmpref95 = (object) Context;
					SBUtils.__Global.FreeAndNil(ref __tmpref95);
					Context = (TElCustomCryptoContext) __tmpref95;
				}
			}
			finally { FLock.Release(); }
		}

		/// <summary>
		/// Always returns the one static descriptor built in the MetaClass static constructor.
		/// </summary>
		public override TElCustomCryptoProvider.MetaClass GetMetaClass() {
			return TElAppleCryptoProvider.MetaClass.Instance;
		}

		public TElAppleCryptoProvider() {
		}

		public TElAppleCryptoProvider(TElCustomCryptoProviderOptions Options) : base(Options) {
		}

		public static void RegisterMetaClass(TElCustomCryptoProvider.MetaClass Meta) {
		}
	}
}
