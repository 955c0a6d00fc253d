/*
 * Provides ML-KEM key encapsulation on top of the built-in public-key crypto base. Encryption
 * turns a public key into a ciphertext and keeps the 32-byte shared secret that results.
 * Decryption recovers the same secret from a ciphertext by using the secret key. Calls follow an
 * Init, Update, Final order: EncryptInit or DecryptInit validates the key and clears the spool and
 * any old secret, DecryptUpdate collects ciphertext bytes in FSpool, and the Final methods pick
 * the parameter set from the key length and call the SBMLKEM routines. The nested MetaClass
 * supplies the accepted algorithm codes and OIDs, the name and description, and constructors
 * through its @new overloads.
 */
namespace SBCryptoProvBuiltInPKI {
	using System;
	
	using SBBufferUtils;
	using SBUtils;
	using SBASN1;
	using SBProviderInterfaces;
	using SBSystem;
	using SBCustomCrypto;
	using SBAlgorithm;
	using SBStrUtils;
	using SBPKCS5;
	using SBXMLUtils;
	using SBLDAP;
	using SBDNEncode;
	using SBGeneralNames;
	using SBX509;
	using SBKeyStoreCore;
	using SBPEM;
	using SBProvCommon;
	using SBCryptoProvConst;
	using SBCryptoProv;
	using SBCryptoProvSym;
	using SBCryptoProvBuiltIn;
	using SBCryptoProvBuiltInSym;
	using SBConstants;
	using SBMLKEM;
 	
	public class TElBuiltInMLKEMPublicKeyCrypto : SBCryptoProvBuiltIn.TElBuiltInPublicKeyCrypto {
		
		/// <summary>
		/// OID of the requested parameter set. It stays empty when the object is built from code
		/// 29709, and then any of the three public-key sizes passes validation.
		/// </summary>
		protected internal byte[] FOID;
		/// <summary>
		/// Ciphertext collected by DecryptUpdate. It is emptied by Reset and by both Init methods.
		/// </summary>
		protected internal byte[] FSpool;
		
		/// <summary>
		/// Secret from the last EncryptFinal or DecryptFinal, exposed through SharedSecret. It is
		/// released by Reset, by both Init methods and by Destroy.
		/// </summary>
		protected internal byte[] FSharedSecret;
		
		/// <summary>
		/// Checks the key before either direction: the key must exist and have algorithm 29709, and
		/// the length of its ML-KEM public-key property must match FOID. For example, the 768 OID
		/// requires 1184 bytes. A missing property counts as length 0 and fails every branch, so
		/// decryption keys must also carry the public key. An OID outside the three known ones is
		/// rejected.
		/// </summary>
		protected internal void ValidateKeyAndSettings() {
			byte[] keyProp;
			int L;
			
			if (FKeyMaterial == null) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			if (FKeyMaterial.Algorithm != 29709) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			
			keyProp = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_PUBLIC_KEY);
			L = (keyProp != null) ? keyProp.Length : 0;
			// Only the length is needed from this copy, so it is released at once.
			SBUtils.__Global.ReleaseArray(ref keyProp, true);

			// To confirm that the given buffer contains valid key value for the specified Alg-ID.
			// Read said buffer, and check some of the key properties (i.e. key size)
			if (FOID != null && FOID.Length > 0) {
                if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_MLKEM_512)) {
                    if (L != 800) {
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
                    }
                } else if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_MLKEM_768)) {
                    if (L != 1184) {
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
                    }
                } else if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_MLKEM_1024)) {
                    if (L != 1568) {
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
                    }
			    } else {
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
				}
			} else {
                if (!(L == 800 || L == 1184 || L == 1568)) {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
                }
            }
		}
		
		
		protected internal override bool GetSupportsEncryption() {
			bool result = true;
			return result;
		}
		
		protected internal override bool GetSupportsSigning() {
			bool result = false;
			return result;
		}
		
		protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material) {
			// A null key is accepted here and caught later by ValidateKeyAndSettings or the Init
			// methods. A non-null key of another algorithm is refused immediately.
			if ((Material != null) && (Material.Algorithm != 29709)) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			
			FKeyMaterial = Material;
		}
		
		
		/// <summary>
		/// Static wrappers that pass the shared MetaClass instance to the IsSupportedAlgorithm,
		/// GetAlgorithmName and GetAlgorithmDescription helpers.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int Alg) {
			return IsSupportedAlgorithm(TElBuiltInMLKEMPublicKeyCrypto.MetaClass.Instance, Alg);
		}
		
		protected internal static bool IsAlgorithmSupported(Byte[] OID) {
			return IsSupportedAlgorithm(TElBuiltInMLKEMPublicKeyCrypto.MetaClass.Instance, OID);
		}
		
		protected internal static string GetName() {
			return GetAlgorithmName(TElBuiltInMLKEMPublicKeyCrypto.MetaClass.Instance);
		}
		
		protected internal static string GetDescription() {
			return GetAlgorithmDescription(TElBuiltInMLKEMPublicKeyCrypto.MetaClass.Instance);
		}

		
		
		protected internal override void WriteToOutput(byte[] Buffer, int Index, int Size) {
			base.WriteToOutput(Buffer, Index, Size);
		}
		
		/// <summary>
		/// Returns the object to an empty state: it empties the spool, replaces FOID with an empty
		/// array and drops the shared secret. Constructors call this first, so any OID they store
		/// must be set after it.
		/// </summary>
		protected internal override void Reset() {
			base.Reset();
			
			SBUtils.__Global.SetLength(ref FSpool, 0);

			FOID = SBUtils.__Global.EmptyArray();
			
			SBUtils.__Global.ReleaseArray(ref FSharedSecret, true);
		}
		
		/// <summary>
		/// Stores a copy of the OID and then checks it. An unsupported OID raises error 88081 with
		/// the OID shown in text form.
		/// </summary>
		public TElBuiltInMLKEMPublicKeyCrypto(byte[] OID) : base() {
			Reset();
			
			FOID = SBBufferUtils.__Global.CloneArray(OID);

			if (!((TElBuiltInMLKEMPublicKeyCrypto.MetaClass)this.GetMetaClass()).IsAlgorithmSupported(OID)) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID));
			}
		}
		
		/// <summary>
		/// Codes 102, 103 and 104 map to the 512, 768 and 1024 OIDs. Code 29709 passes the check
		/// but leaves FOID empty, so the parameter set is later chosen from the key's length.
		/// </summary>
		public TElBuiltInMLKEMPublicKeyCrypto(int Alg) : base() {
			Reset();
			
			if (!((TElBuiltInMLKEMPublicKeyCrypto.MetaClass)this.GetMetaClass()).IsAlgorithmSupported(Alg)) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", Alg);
			}

			if (Alg == 102)
                FOID = SBBufferUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_MLKEM_512);
            else if (Alg == 103)
                FOID = SBBufferUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_MLKEM_768);
            else if (Alg == 104)
                FOID = SBBufferUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_MLKEM_1024);
		}
		
		
		
		/// <summary>
		/// Uses the generic code 29709, so the parameter set comes from the key rather than from an
		/// OID.
		/// </summary>
		public TElBuiltInMLKEMPublicKeyCrypto() : this(29709) {}
		
		public override void Destroy() {
			SBUtils.__Global.ReleaseArray(ref FOID);
			
			SBUtils.__Global.ReleaseArray(ref FSpool);
			
			SBUtils.__Global.ReleaseArray(ref FSharedSecret, true);
			
			base.Destroy();
		}
		
		
		/// <summary>
		/// Requires a public key. It must run before EncryptFinal so that a secret from an earlier
		/// run is cleared.
		/// </summary>
		public override void EncryptInit() {
			ValidateKeyAndSettings();
			
			if (!FKeyMaterial.IsPublic) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			
			SBUtils.__Global.SetLength(ref FSpool, 0);
				
			SBUtils.__Global.ReleaseArray(ref FSharedSecret, true);
		}
		
		/// <summary>
		/// Input is ignored and nothing is added to FSpool, because encapsulation draws only on the
		/// public key.
		/// </summary>
		public override void EncryptUpdate(byte[] Buffer, int Index, int Size) {
		}
		
		/// <summary>
		/// Maps the public-key length to a parameter set: 800 to 2, 1184 to 3, 1568 to 4; any other
		/// length raises 88070. The ciphertext length then comes from ML_KEM_ParamsInit for that
		/// set; EstimateOutputSize gives 1088 bytes for set 3, for example.
		/// </summary>
		public override void EncryptFinal() {
			SBMLKEM.TSBMLKEMParams MLKEMParams = default(SBMLKEM.TSBMLKEMParams);
			
			byte[] publicKey;
			byte[] cipher;
			byte[] secret;
			int cipherLength;
			int parameterSet;

			cipher = null;
			secret = null;

			publicKey = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_PUBLIC_KEY);
			
			if (((publicKey == null) ? 0 : publicKey.Length) == 0) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			
			if (((publicKey == null) ? 0 : publicKey.Length) == 800) {
                parameterSet = 2;
			} else if (((publicKey == null) ? 0 : publicKey.Length) == 1184) {
				parameterSet = 3;
			} else if (((publicKey == null) ? 0 : publicKey.Length) == 1568) {
			    parameterSet = 4;
			} else {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}

			SBMLKEM.__Global.ML_KEM_ParamsInit(ref MLKEMParams, parameterSet);
			cipherLength = MLKEMParams.CiphertextLength;
			
			SBUtils.__Global.SetLength(ref cipher, cipherLength);
			// The shared secret is 32 bytes for every parameter set, matching DecryptFinal and
			// EstimateOutputSize.
			SBUtils.__Global.SetLength(ref secret, 32);
			SBMLKEM.__Global.ML_KEM_Encapsulate(MLKEMParams, cipher, secret, publicKey);
			// Cloned because the local secret buffer is released at the end of this method.
			FSharedSecret = SBBufferUtils.__Global.CloneArray(secret);
			
			// cipher is public
			WriteToOutput(cipher, 0, cipherLength);
			
			SBUtils.__Global.ReleaseArray(ref publicKey, true);
			SBUtils.__Global.ReleaseArray(ref cipher, true);
			SBUtils.__Global.ReleaseArray(ref secret, true);
		}
		
		
		/// <summary>
		/// Requires a secret key. ValidateKeyAndSettings still checks the public-key property, so
		/// the key must hold both parts.
		/// </summary>
		public override void DecryptInit() {
			ValidateKeyAndSettings();
			
			if (!FKeyMaterial.IsSecret) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			
			SBUtils.__Global.SetLength(ref FSpool, 0);
			
			SBUtils.__Global.ReleaseArray(ref FSharedSecret, true);
				
		}
		
		/// <summary>
		/// Appends each chunk to FSpool, so the ciphertext may arrive in pieces. For example, 1000
		/// bytes and then 88 bytes give a 1088-byte spool.
		/// </summary>
		public override void DecryptUpdate(byte[] Buffer, int Index, int Size) {
			int pos = (FSpool == null) ? 0 : FSpool.Length;

			SBUtils.__Global.SetLength(ref FSpool, pos + Size);
			SBBufferUtils.__Global.SBMove(Buffer, Index, FSpool, pos, Size);
		}
		
		/// <summary>
		/// Chooses the parameter set from the secret-key length: 1632 to 2, 2400 to 3, 3168 to 4.
		/// The collected spool must equal that set's ciphertext length exactly, or 88070 is raised
		/// before decapsulation runs. The 32-byte result is both stored in FSharedSecret and
		/// written to the output.
		/// </summary>
		public override void DecryptFinal() {
			SBMLKEM.TSBMLKEMParams MLKEMParams = default(SBMLKEM.TSBMLKEMParams);
			
			byte[] privateKey;
			byte[] secret;
			int parameterSet;

			secret = null;

			privateKey = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_SECRET_KEY);
			
			if (((privateKey == null) ? 0 : privateKey.Length) == 0) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			
			if (((privateKey == null) ? 0 : privateKey.Length) == 1632) {
                parameterSet = 2;
			} else if (((privateKey == null) ? 0 : privateKey.Length) == 2400) {
				parameterSet = 3;
			} else if (((privateKey == null) ? 0 : privateKey.Length) == 3168) {
			    parameterSet = 4;
			} else {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}

			SBMLKEM.__Global.ML_KEM_ParamsInit(ref MLKEMParams, parameterSet);

			// A spool that is too short or too long, for example one still holding bytes from an
			// earlier call that skipped DecryptInit, fails here.
			if (((FSpool == null) ? 0 : FSpool.Length) != MLKEMParams.CiphertextLength) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}

			SBUtils.__Global.SetLength(ref secret, 32);
			
			SBMLKEM.__Global.ML_KEM_Decapsulate(MLKEMParams, secret, FSpool, privateKey);
			
			FSharedSecret = SBBufferUtils.__Global.CloneArray(secret);
			WriteToOutput(secret, 0, 32);
			
			SBUtils.__Global.ReleaseArray(ref privateKey, true);
			SBUtils.__Global.ReleaseArray(ref secret, true);
		}
		
		/// <summary>
		/// For encryption, returns the ciphertext size for the public-key length (800 to 768, 1184
		/// to 1088, 1568 to 1568) and 0 for any other length. Every other operation returns the
		/// 32-byte secret size. The input buffer arguments are not read.
		/// </summary>
		public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, SBCryptoProvBuiltIn.TSBBuiltInPublicKeyOperation Operation) {
			byte[] buff;
			long retval;
			
			if (Operation == SBCryptoProvBuiltIn.TSBBuiltInPublicKeyOperation.pkoEncrypt) {
				buff = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_PUBLIC_KEY);                
				
				if (((buff == null) ? 0 : buff.Length) == 800) {
					retval = 768;
				} else if (((buff == null) ? 0 : buff.Length) == 1184) {
					retval = 1088;
				} else if (((buff == null) ? 0 : buff.Length) == 1568) {
					retval = 1568;
				} else {
					retval = 0;
				}
				
				SBUtils.__Global.ReleaseArray(ref buff);
			} else {
				retval = 32;
			}
			
			return retval;
		}
		
		/// <summary>
		/// Returns the stored array itself, not a copy. It is null until a Final call succeeds, and
		/// null again after Reset or either Init.
		/// </summary>
		public byte[] SharedSecret {
			get {
				return FSharedSecret;
			}
		}
		
		
		/// <summary>Returns this TElBuiltInPublicKeyCrypto instance's meta-class.</summary>
		/// <returns>This instance's meta-class.<seealso cref="TElBuiltInPublicKeyCrypto.MetaClass"/></returns>
		public override SBCryptoProvBuiltIn.TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass() {
			return TElBuiltInMLKEMPublicKeyCrypto.MetaClass.Instance;
		}
		
		/// <summary>
		/// Accepts the three set-specific codes 102 to 104 plus the generic code 29709.
		/// </summary>
		protected internal static bool IsSupportedAlgorithm(SBCryptoProvBuiltIn.TElBuiltInPublicKeyCrypto.MetaClass _ref, int Alg) {
			return (Alg == 102 || Alg == 103 || Alg == 104 || Alg == 29709);
		}
		
		/// <summary>
		/// Only the three set-specific OIDs are accepted; no generic OID corresponds to code 29709.
		/// </summary>
		protected internal static bool IsSupportedAlgorithm(SBCryptoProvBuiltIn.TElBuiltInPublicKeyCrypto.MetaClass _ref, byte[] OID) {
			return (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MLKEM_512)
				|| SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MLKEM_768)
				|| SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MLKEM_1024));
			}
			
		protected internal static string GetAlgorithmName(SBCryptoProvBuiltIn.TElBuiltInPublicKeyCrypto.MetaClass _ref) {
			return "ML-KEM";
		}
		
		protected internal static string GetAlgorithmDescription(SBCryptoProvBuiltIn.TElBuiltInPublicKeyCrypto.MetaClass _ref) {
			return "Implements ML-KEM functionality (Module-Lattice-Based Key Encapsulation Mechanism)";
		}

		
		// Nested Types
		public class MetaClass : SBCryptoProvBuiltIn.TElBuiltInPublicKeyCrypto.MetaClass {
			/// <summary>
			/// Single shared instance, returned by GetMetaClass and used by the static helpers and
			/// the constructors' support checks.
			/// </summary>
			public new static readonly TElBuiltInMLKEMPublicKeyCrypto.MetaClass Instance = new TElBuiltInMLKEMPublicKeyCrypto.MetaClass();
			
			protected internal MetaClass() : base() {
			}
			
			public override System.Type ActualType() {
				return typeof(TElBuiltInMLKEMPublicKeyCrypto);
			}
			
			protected internal override bool IsAlgorithmSupported(int Alg) {
				return IsSupportedAlgorithm(this, Alg);
			}
			
			protected internal override bool IsAlgorithmSupported(byte[] OID) {
				return IsSupportedAlgorithm(this, OID);
			}
			
			protected internal override string GetName() {
				return GetAlgorithmName(this);
			}
			
			protected internal override string GetDescription() {
				return GetAlgorithmDescription(this);
			}
			
			public override object @new(byte[] OID) {
				return new TElBuiltInMLKEMPublicKeyCrypto(OID);
			}
			
			public override object @new(int Alg) {
				return new TElBuiltInMLKEMPublicKeyCrypto(Alg);
			}

			public override object @new() {
				return new TElBuiltInMLKEMPublicKeyCrypto();
			}
		}

	}
}
