/*
 * Implements ECDSA signing and verification by handing the work to a crypto provider context and
 * collecting the provider's output. A constructor checks the signature-algorithm OID against the
 * MetaClass list and derives the hash algorithm from it. SignInit or VerifyInit checks the key
 * material, empties the FSpool buffer and opens a provider context. The provider is configured by
 * AdjustContextProps with a plain-ECDSA flag and a hash OID. Each Update call appends provider
 * output to FSpool, and the Final call appends the rest, writes the whole buffer to output and
 * releases the context, so Init must come before any Update or Final.
 */
using System;

namespace SBPublicKeyCrypto {
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElECDSAPublicKeyCrypto : TElPublicKeyCrypto {
		/// <summary>
		/// Provider-level algorithm id passed when opening both sign and verify contexts; the
		/// actual signature variant reaches the provider through the parameters built in
		/// AdjustContextProps.
		/// </summary>
		private const int EcdsaAlgorithm = 29702;

		/// <summary>
		/// Signature-algorithm OID chosen at construction; AdjustContextProps compares it against
		/// OID constants to pick plain mode and the recommended-hash case.
		/// </summary>
		protected internal byte[]  FOID;
		/// <summary>
		/// Accumulates provider output across Update and Final calls; each Init empties it and each
		/// Final writes all of it out at once.
		/// </summary>
		protected internal byte[]  FSpool;
		
		/// <summary>
		/// Treats a null buffer as length 0, so the first append to an empty or released FSpool
		/// starts at offset 0.
		/// </summary>
		private static int Length(byte[] buffer) {
			return buffer != null ? buffer.Length : 0;
		}
		
		/// <summary>
		/// Needs EC key material that holds a secret key; anything else throws before any provider
		/// is touched.
		/// </summary>
		protected internal override void SignInit(bool Detached) {
			if (!(FKeyMaterial is TElECKeyMaterial))
				throw new EElPublicKeyCryptoError("Bad key material");
			if (!FKeyMaterial.SecretKey)
				throw new EElPublicKeyCryptoError("Bad key material");
			
			
			// Emptied so output left over from an earlier operation is not written again by
			// SignFinal.
			SBUtils.__Global.SetLength(ref FSpool,0);
			
			// The parameter set lives only for the provider call; the finally block frees it even
			// if provider lookup or SignInit throws.
			SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
			try {
			AdjustContextProps(Params);
			// The provider is chosen for the detached-sign operation whatever Detached is; the
			// flag itself goes to the provider's SignInit.
			FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoSignDetached, EcdsaAlgorithm, 
				Params).SignInit(EcdsaAlgorithm, FKeyMaterial.FCryptoKey, Detached, 
				Params, null, null);
			} finally { 
			object paramsObj = Params;
			SBUtils.__Global.FreeAndNil(ref paramsObj);}
		}
		
		/// <summary>
		/// Appends provider output for this chunk to FSpool in two passes: a call with a null
		/// buffer to learn the size in sigSize, then a call writing at the old end. For example,
		/// with 10 bytes spooled and a reported size of 0, FSpool stays 10 bytes long.
		/// </summary>
		protected internal override void SignUpdate(byte[]  Buffer, int Index, int Size) {
			byte[]  sig = null;
			
			SBCryptoProv.TElCustomCryptoProvider cp = FContext.CryptoProvider;
			int sigSize = 0, origSigSize = 0;
			cp.SignUpdate(FContext, Buffer, Index, Size, ref sig, 0, ref sigSize, null, null, null);
			origSigSize = Length(FSpool);
			SBUtils.__Global.SetLength(ref FSpool, origSigSize + sigSize);
			cp.SignUpdate(FContext, Buffer, Index, Size, ref FSpool, origSigSize, ref sigSize, null, null, null);
			// Trims to what the second call reports it wrote, which may be less than the first
			// call's estimate.
			SBUtils.__Global.SetLength(ref FSpool, origSigSize + sigSize);
		}
		
		/// <summary>
		/// Requires the context opened by SignInit; the context is released at the end, so a new
		/// SignInit is needed before signing again.
		/// </summary>
		protected internal override void SignFinal() {
			byte[]  sig = null;
			
			SBCryptoProv.TElCustomCryptoProvider cp = FContext.CryptoProvider;
			int tempInt = 0, sigSize = 0, origSigSize = 0;
			// Size query with a null buffer; tempInt receives the number of bytes the final call
			// will produce.
			cp.SignFinal(FContext, ref sig, 0, ref tempInt, null, null, null);

			origSigSize = Length(FSpool);
			SBUtils.__Global.SetLength(ref FSpool, origSigSize + tempInt);
			cp.SignFinal(FContext, ref FSpool, origSigSize, ref tempInt, null, null, null);
			// New total is the bytes already spooled plus what the final call actually wrote.
			sigSize = origSigSize + tempInt;
			SBUtils.__Global.SetLength(ref FSpool, sigSize);

			// All spooled output, including anything produced during SignUpdate, goes out in this
			// single write.
			WriteToOutput(FSpool, 0, Length(FSpool));
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}
		
		/// <summary>
		/// Needs EC key material with a public key; the signature to check is handed to the
		/// provider here, before any data arrives.
		/// </summary>
		protected internal override void VerifyInit(bool Detached, byte[]  Signature, int Index, int SigSize) {
			if (!(FKeyMaterial is TElECKeyMaterial))
				throw new EElPublicKeyCryptoError("Bad key material");
			if (!FKeyMaterial.PublicKey)
				throw new EElPublicKeyCryptoError("Bad key material");
			
			
			// Emptied for the same reason as in SignInit: VerifyFinal writes the whole buffer.
			SBUtils.__Global.SetLength(ref FSpool,0);
			
			SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
			try {
			AdjustContextProps(Params);
			// Parameters are built and freed exactly as in SignInit; the provider is looked up for
			// the detached-verify operation.
			FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoVerifyDetached, EcdsaAlgorithm, 
				Params).VerifyInit(EcdsaAlgorithm, FKeyMaterial.FCryptoKey, Signature, Index, 
				SigSize, Params, null, null);
			} finally { 
			object paramsObj = Params;
			SBUtils.__Global.FreeAndNil(ref paramsObj);}
		}
		
		/// <summary>
		/// Same two-pass append as SignUpdate: query the size, grow FSpool, write at the old end,
		/// then trim to the reported count.
		/// </summary>
		protected internal override void VerifyUpdate(byte[]  Buffer, int Index, int Size) {
			byte[]  sig = null;
			
			SBCryptoProv.TElCustomCryptoProvider cp = FContext.CryptoProvider;
			int sigSize = 0, origSigSize = 0;
			cp.VerifyUpdate(FContext, Buffer, Index, Size, ref sig, 0, ref sigSize, null, null, null);
			origSigSize = Length(FSpool);
			SBUtils.__Global.SetLength(ref FSpool, origSigSize + sigSize);
			cp.VerifyUpdate(FContext, Buffer, Index, Size, ref FSpool, origSigSize, ref sigSize, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, origSigSize + sigSize);
		}
		
		/// <summary>
		/// Appends the provider's final output, maps its numeric result, writes the spool and
		/// releases the context, so a new VerifyInit is needed before verifying again.
		/// </summary>
		protected internal override TSBPublicKeyVerificationResult VerifyFinal() {
			TSBPublicKeyVerificationResult Result = TSBPublicKeyVerificationResult.pkvrSuccess;
			byte[]  sig = null;	
			
			SBCryptoProv.TElCustomCryptoProvider cp = FContext.CryptoProvider;
			int tempInt = 0, sigSize = 0, origSigSize = 0, verifyResult = 0;
			cp.VerifyFinal(FContext, ref sig, 0, ref tempInt, null, null, null);

			origSigSize = Length(FSpool);
			SBUtils.__Global.SetLength(ref FSpool, origSigSize + tempInt);
			verifyResult = cp.VerifyFinal(FContext, ref FSpool, origSigSize, ref tempInt, null, null, null);
			// Provider codes map as 0 to success, 1 to invalid signature, 2 to key not found; any
			// other value counts as a general failure.
			switch(verifyResult) {
				case 0: {
					Result = TSBPublicKeyVerificationResult.pkvrSuccess;
					break;

				}
				case 1: {
					Result = TSBPublicKeyVerificationResult.pkvrInvalidSignature;
					break;

				}
				case 2: {
					Result = TSBPublicKeyVerificationResult.pkvrKeyNotFound;
					break;

				}
				default: {
					Result = TSBPublicKeyVerificationResult.pkvrFailure;
					break;

				}
			}

			// Trimmed with tempInt as updated by the second VerifyFinal call, not the first size
			// query.
			sigSize = origSigSize + tempInt;
			SBUtils.__Global.SetLength(ref FSpool, sigSize);

			// The spool is written and the context released whatever the verification result was.
			WriteToOutput(FSpool, 0, Length(FSpool));
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			return Result;
		}
		
		/// <summary>
		/// These static members hide the base versions and answer through the singleton MetaClass,
		/// which calls the static IsSupportedAlgorithm, GetAlgorithmName and
		/// GetAlgorithmDescription below.
		/// </summary>
		protected internal static new bool IsAlgorithmSupported(int Alg) {
			return MetaClass.Instance.IsAlgorithmSupported(Alg);
		}
		
		protected internal static new bool IsAlgorithmSupported(byte[]  OID) {
			return MetaClass.Instance.IsAlgorithmSupported(OID);
		}
		
		protected internal static new string GetName() {
			return MetaClass.Instance.GetName();
		}
		
		protected internal static new string GetDescription() {
			return MetaClass.Instance.GetDescription();
		}
		
		/// <summary>
		/// Restores hash-input and binary input/output encoding only; FOID, the hash algorithm, key
		/// material and FSpool are left as they are.
		/// </summary>
		protected internal void Reset() {
			FInputIsHash = false;
			FInputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			FOutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
		}
		
		/// <summary>
		/// Runs the base adjustments first, then adds the plain-ECDSA flag and the hash OID. The
		/// recommended-hash override must come before the hash OID is added, since that OID is read
		/// from FHashAlg.
		/// </summary>
		protected internal override void AdjustContextProps(SBCryptoProv.TElCPParameters Params) {
			base.AdjustContextProps(Params);

			// For the recommended OID, the hash comes from the key material; the cast relies on
			// SetKeyMaterial and the Init methods having accepted only TElECKeyMaterial.
			if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_RECOMMENDED) && FKeyMaterial != null)
				FHashAlg = ((TElECKeyMaterial) FKeyMaterial).RecommendedHashAlgorithm;

			// The plain flag is always added exactly once: true for the listed plain OIDs, false
			// for every other OID, including the non-plain ECDSA ones.
			if
			(
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA1) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA224) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA384) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA512) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_224_INT) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_256_INT) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_384_INT) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_512_INT) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_224) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_256) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_384) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_512) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2S_128_INT) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2S_160_INT) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2S_224_INT) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2S_256_INT) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2B_160_INT) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2B_256_INT) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2B_384_INT) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2B_512_INT) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_RIPEMD160)
			)
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
			else
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA, SBCryptoProvUtils.__Global.GetBufferFromBool(false), 0);
			
			// Hash OID from FHashAlg, as set by the constructor or by the recommended-hash
			// override above.
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByAlgorithm(FHashAlg), 0);
		}

		/// <summary>
		/// No encryption for this algorithm; only signing is reported as supported.
		/// </summary>
		protected internal override bool GetSupportsEncryption() {
			bool result = false;
			return result;
		}
		
		protected internal override bool GetSupportsSigning() {
			bool result = true;
			return result;
		}

		/// <summary>
		/// While an operation is running the call is ignored without error; otherwise only EC key
		/// material is accepted. Whether it holds a secret or public key is checked later, in
		/// SignInit or VerifyInit.
		/// </summary>
		protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material) {
			if (FBusy)
				return;

			if (!(Material is TElECKeyMaterial))
				throw new EElPublicKeyCryptoError("Bad key material");

			FKeyMaterial = Material;
		}
		
		/// <summary>
		/// These convenience constructors all end up in the OID, Manager, CryptoProvider
		/// constructor with a null manager.
		/// </summary>
		public TElECDSAPublicKeyCrypto(byte[]  OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: this(OID, null, CryptoProvider)
		{
			
		}
		
		/// <summary>
		/// The numeric algorithm is turned into an OID first, so the support check happens on that
		/// OID in the main constructor.
		/// </summary>
		public TElECDSAPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: this(SBConstants.__Global.GetOIDBySigAlgorithm(Alg), null, CryptoProvider)
		{
		}
		
		/// <summary>
		/// Defaults to the ECDSA-with-SHA1 OID.
		/// </summary>
		public TElECDSAPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: this(SBConstants.__Global.SB_OID_ECDSA_SHA1, CryptoProvider)
		{
			
		}
		
		/// <summary>
		/// Main constructor: rejects any OID not on the MetaClass list with an error naming the OID
		/// in text form, before FOID is set.
		/// </summary>
		public TElECDSAPublicKeyCrypto(byte[]  OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(Manager, CryptoProvider)
		{

			if (!GetMetaClass().IsAlgorithmSupported(OID))
				throw new EElPublicKeyCryptoError(string.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.OIDToStr(OID)));
			
			// The caller's array is kept by reference, not copied.
			FOID = OID;
			// Hash algorithm derived from the OID through its signature algorithm;
			// AdjustContextProps may still replace it for the recommended OID.
			FHashAlg = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(SBConstants.__Global.GetSigAlgorithmByOID(OID));
		}
		
		public TElECDSAPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: this(SBConstants.__Global.SB_OID_ECDSA_SHA1, Manager, CryptoProvider)
		{
			
		}
		
		public override void Destroy() {
			// Releases both byte arrays before the base class tears down its own state.
			SBUtils.__Global.ReleaseArrays(ref FOID, ref FSpool);
			base.Destroy();
		}
		
		/// <summary>
		/// Accepts only an ECDSA algorithm identifier and takes its hash algorithm; any other
		/// identifier type throws. withBlock is just this.
		/// </summary>
		public override void LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier) {
			{
				var withBlock = this;
				if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier)
					withBlock.HashAlgorithm = ((SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier) AlgorithmIdentifier).HashAlgorithm;
				else
					throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
			}
		}
		
		/// <summary>
		/// Mirror of LoadParameters: writes this object's hash algorithm into an ECDSA identifier,
		/// throwing for any other type.
		/// </summary>
		public override void SaveParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier) {
			{
				var withBlock = this;
				if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier)
					((SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier) AlgorithmIdentifier).HashAlgorithm = withBlock.HashAlgorithm;
				else
					throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
			}
		}

		/// <summary>
		/// SigSize is capacity on input and encoded length on output. If the encoding does not fit,
		/// nothing is copied but SigSize still gets the needed size. For example, capacity 64 and a
		/// reported length of 70 leaves Sig untouched and sets SigSize to 70, so the caller can
		/// resize and call again.
		/// </summary>
		public void EncodeSignature(byte[]  R, int RIndex, int RSize, byte[]  S, int SIndex, int SSize, 
			ref byte[]  Sig, int SigIndex, ref int SigSize) {
				
			byte[]  rVal, sVal, tmpVal = null;
			int tmpSize = 0;

			// r and s are cut out of their buffers at the given offsets so the encoder works on
			// standalone arrays.
			rVal = SBBufferUtils.__Global.CloneArray(R, RIndex, RSize);
			sVal = SBBufferUtils.__Global.CloneArray(S, SIndex, SSize);
			// The scratch buffer is sized to the caller's capacity, and tmpSize carries that
			// capacity into the encoder.
			SBUtils.__Global.SetLength(ref tmpVal, SigSize);
			tmpSize = SigSize;
			SBDSA.__Global.EncodeSignature(rVal, sVal, ref tmpVal, ref tmpSize);
			if (tmpSize <= SigSize)
				SBBufferUtils.__Global.SBMove(tmpVal, 0, Sig, SigIndex, tmpSize);
			SigSize = tmpSize;
			SBUtils.__Global.ReleaseArrays(ref sVal, ref rVal, ref tmpVal);		
		}
		
		/// <summary>
		/// RSize and SSize are capacities on input and decoded lengths on output; r and s are
		/// copied only when both fit, otherwise the caller only learns the needed sizes.
		/// </summary>
		public void DecodeSignature(byte[]  Sig, int SigIndex, int SigSize, ref byte[]  R, 
			int RIndex, ref int RSize, ref byte[]  S, int SIndex, ref int SSize) {
				
			byte[]  rVal = null, sVal = null, buf = null;
			
			// The signature slice is copied so decoding starts at offset 0 whatever SigIndex is.
			buf = SBBufferUtils.__Global.CloneArray(Sig, SigIndex, SigSize);
			SBUtils.__Global.SetLength(ref rVal, RSize);
			SBUtils.__Global.SetLength(ref sVal, SSize);
			int actRVal = RSize, actSVal = SSize;
			SBDSA.__Global.DecodeSignature(buf, ref rVal, ref actRVal, ref sVal, ref actSVal);
			// Both components must fit; if either is too large, neither R nor S is written.
			if (actRVal <= RSize && actSVal <= SSize) {
				SBBufferUtils.__Global.SBMove(rVal, 0, R, RIndex, actRVal);
				SBBufferUtils.__Global.SBMove(sVal, 0, S, SIndex, actSVal);
			}
			RSize = actRVal;
			SSize = actSVal;
			// Scratch copies are released on the normal path.
			SBUtils.__Global.ReleaseArrays(ref sVal, ref rVal, ref buf);			
		}

		/// <summary>
		/// Returns the shared singleton, which the main constructor uses for its OID check.
		/// </summary>
		public override TElPublicKeyCrypto.MetaClass GetMetaClass() {
			return MetaClass.Instance;
		}
		
		/// <summary>
		/// True only for the listed numeric algorithm ids; every other value gives false.
		/// </summary>
		protected internal static bool IsSupportedAlgorithm(TElPublicKeyCrypto.MetaClass metaClass, int Alg) { var result = !(Alg != 15 && 
				Alg != 16 && Alg != 17 && Alg != 18 && 
				Alg != 19 && Alg != 20 && Alg != 52 && 
				Alg != 53 && Alg != 54 && Alg != 55 && 
				Alg != 70 && Alg != 71 && Alg != 72 && 
				Alg != 73 && Alg != 74 && Alg != 75 && 
				Alg != 76 && Alg != 77 && Alg != 22 && 
				Alg != 27 && Alg != 28 && Alg != 29 && Alg != 30 && 
				Alg != 31 && Alg != 56 && Alg != 57 && 
				Alg != 58 && Alg != 59 && Alg != 78 && 
				Alg != 79 && Alg != 80 && Alg != 81 && 
				Alg != 82 && Alg != 83 && Alg != 84 && 
				Alg != 85 && Alg != 32); 
			return result;}
		
		/// <summary>
		/// Accepts the regular and plain ECDSA signature OIDs, the recommended and specified
		/// variants, and the bare EC key OID; comparison is by content, not reference.
		/// </summary>
		protected internal static bool IsSupportedAlgorithm(TElPublicKeyCrypto.MetaClass metaClass, byte[]  OID) {
			var result =
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA1) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_RECOMMENDED) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA224) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA256) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA384) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA512) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_224_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_256_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_384_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_512_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_224) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_256) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_384) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_512) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_128_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_160_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_224_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_256_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_160_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_256_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_384_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_512_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SPECIFIED) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EC_KEY) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA1) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA224) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA384) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA512) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_224_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_256_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_384_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_512_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_224) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_256) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_384) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_512) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2S_128_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2S_160_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2S_224_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2S_256_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2B_160_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2B_256_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2B_384_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2B_512_INT) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_RIPEMD160);
			return result;
		}

		/// <summary>
		/// Fixed short name reported through MetaClass.GetName.
		/// </summary>
		protected internal static string GetAlgorithmName(TElPublicKeyCrypto.MetaClass metaClass) { 
			string result =
			"ECDSA";
			return result;
		}

		/// <summary>
		/// Fixed description reported through MetaClass.GetDescription.
		/// </summary>
		protected internal static string GetAlgorithmDescription(TElPublicKeyCrypto.MetaClass metaClass) {
			string result =
			"Implements ECDSA signing functionality";
			return result;
		}

		/// <summary>
		/// Singleton created once by the static constructor; it answers the static capability
		/// queries and builds instances through its Create overloads.
		/// </summary>
		new public class MetaClass : TElPublicKeyCrypto.MetaClass {
			public static readonly TElECDSAPublicKeyCrypto.MetaClass Instance;
			
			protected internal MetaClass()
				: base()
			{
			}
			
			static MetaClass() {
				Instance = new TElECDSAPublicKeyCrypto.MetaClass();
			}
			
			public override System.Type ActualType() {
				return typeof(TElECDSAPublicKeyCrypto);
			}
			
			/// <summary>
			/// Both support checks and both text queries forward to the static methods of the outer
			/// class, passing this singleton.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int Alg) {
				return TElECDSAPublicKeyCrypto.IsSupportedAlgorithm(this, Alg);
			}
			
			protected internal override bool IsAlgorithmSupported(byte[] OID) {
				return TElECDSAPublicKeyCrypto.IsSupportedAlgorithm(this, OID);
			}
			
			protected internal override string GetName() {
				return TElECDSAPublicKeyCrypto.GetAlgorithmName(this);
			}

			protected internal override string GetDescription() {
				return TElECDSAPublicKeyCrypto.GetAlgorithmDescription(this);
			}
			
			/// <summary>
			/// Each Create overload calls the matching public constructor, so the OID check and
			/// hash derivation always run.
			/// </summary>
			public override object Create(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) {
				return new TElECDSAPublicKeyCrypto(OID, CryptoProvider);
			}
			
			public override object Create(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) {
				return new TElECDSAPublicKeyCrypto(Alg, CryptoProvider);
			}
			
			public override object Create(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) {
				return new TElECDSAPublicKeyCrypto(CryptoProvider);
			}
			
			public override object Create(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) {
				return new TElECDSAPublicKeyCrypto(OID, Manager, CryptoProvider);
			}
			
			/// <summary>
			/// No constructor takes an int together with a manager, so the algorithm is turned into
			/// an OID here before calling the main constructor.
			/// </summary>
			public override object Create(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) {
				return new TElECDSAPublicKeyCrypto(SBConstants.__Global.GetOIDBySigAlgorithm(Alg), Manager, CryptoProvider);
			}
			
			public override object Create(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) {
				return new TElECDSAPublicKeyCrypto(Manager, CryptoProvider);
			}
			
			/// <summary>
			/// Parameterless creation gives the SHA1 default with no explicit provider.
			/// </summary>
			public override object Create() {
				return new TElECDSAPublicKeyCrypto();
			}
		}
	}
}
