/*
 * Signs and verifies data with EdDSA by passing work to a crypto provider chosen through the base
 * class. SignInit or VerifyInit checks the key, builds provider parameters in AdjustContextProps
 * and opens a context in FContext. Each Update call and the Final call append the provider's
 * output to the FSpool buffer. Final writes that buffer out and releases the context, so Init must
 * come before any Update or Final. The OID given to a constructor fixes the variant, and a nested
 * MetaClass singleton reports support and creates instances.
 */
using System;
using SBCRL;
using SBRDN;
using SBConstants;
using SBTypes;
using SBUtils;
using SBStrUtils;
using SBAlgorithmIdentifier;
using SBBufferUtils;
using SBCryptoProvUtils;
using SBCryptoProv;

namespace SBPublicKeyCrypto
{
	#pragma warning disable 1591
	
	/// <summary>
	///  The <c>TElEdDSAPublicKeyCrypto</c> class implements <b>EdDSA</b> public key signing operations.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElEdDSAPublicKeyCrypto : TElPublicKeyCrypto
	{
		/// <summary>
		/// Algorithm OID given to the constructor; AdjustContextProps checks it before FVariant to
		/// decide between hashed and plain EdDSA.
		/// </summary>
		protected internal byte[] FOID;
		/// <summary>
		/// Output gathered from the provider across Update and Final calls; Init empties it, and
		/// Final writes it out whole.
		/// </summary>
		protected internal byte[] FSpool;
		/// <summary>
		/// EdDSA context bytes handed to the provider under SB_CTXPROP_EDDSA_CONTEXT; set through
		/// SetContextData, which stores a copy.
		/// </summary>
		protected internal byte[] FContextData;
		/// <summary>
		/// Variant taken from the OID, from LoadParameters or from the Variant setter;
		/// AdjustContextProps reads it only when FOID is none of the four variant OIDs.
		/// </summary>
		protected internal SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant FVariant;
		
		
		protected internal override void SignInit(bool Detached)
		{
			SBCryptoProv.TElCPParameters LCPParams;
			object LCPParamsObj;
			
			// Signing needs EdDSA key material that holds the secret part; either check failing
			// throws the same error before any provider work starts.
			if (!(FKeyMaterial is TElEdDSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			
			if (!FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			
			// Clears output left over from an earlier operation, so Final writes only this
			// signature's bytes.
			SBUtils.__Global.SetLength(ref FSpool, 0);
			
			LCPParams = new SBCryptoProv.TElCPParameters();
			try
			{
				// Parameters must be filled before the provider is picked, because they are passed
				// both to GetSuitableCryptoProvider and to SignInit.
				AdjustContextProps(LCPParams);
				FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoSignDetached, 29707, LCPParams).SignInit(29707, FKeyMaterial.FCryptoKey, Detached, LCPParams, null, null);
			}
			finally
			{
				LCPParamsObj = LCPParams;
				// The finally block frees the parameter object even when choosing the provider or
				// SignInit throws.
				SBUtils.__Global.FreeAndNil(ref LCPParamsObj);
			}
		}
		
		protected internal override void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			int i, j;
			byte[] v;
			
			v = null;
			
			SBCryptoProv.TElCustomCryptoProvider  __with1 = FContext.CryptoProvider;
			j = 0;
			// The first call passes a null buffer with zero room; j, passed by ref, then holds the
			// length used to grow FSpool.
			__with1.SignUpdate(FContext, Buffer, Index, Size, ref v, 0, ref j, null, null, null);
			i = (FSpool != null ? ((Array) FSpool).Length : 0);
			SBUtils.__Global.SetLength(ref FSpool, i + j);
			// The second call writes at offset i after the bytes already gathered, and the next
			// SetLength trims FSpool to the j reported here. For example, 10 bytes held and j of 4
			// gives a length of 14.
			__with1.SignUpdate(FContext, Buffer, Index, Size, ref FSpool, i, ref j, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, i + j);
		}
		
		protected internal override void SignFinal()
		{
			int i, j;
			byte[] v;
			
			v = null;
			
			SBCryptoProv.TElCustomCryptoProvider  __with1 = FContext.CryptoProvider;
			i = 0;
			// Uses the same two-call pattern as SignUpdate: this call reports the final output
			// size in i before FSpool is grown.
			__with1.SignFinal(FContext, ref v, 0, ref i, null, null, null);
			j = (FSpool != null ? ((Array) FSpool).Length : 0);
			SBUtils.__Global.SetLength(ref FSpool, j + i);
			__with1.SignFinal(FContext, ref FSpool, j, ref i, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, j + i);
			// Writes every byte gathered by the Update calls and this Final call in one piece,
			// then releases the context, so another operation needs a new SignInit.
			WriteToOutput(FSpool, 0, (FSpool != null ? ((Array) FSpool).Length : 0));
			
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}
		
		protected internal override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			SBCryptoProv.TElCPParameters LCPParams;
			object LCPParamsObj;
			
			// Verification needs EdDSA key material with a public part; the signature bytes go to
			// the provider when the context opens, not later.
			if (!(FKeyMaterial is TElEdDSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			
			if (!FKeyMaterial.PublicKey)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			
			// Clears FSpool for the same reason as in SignInit.
			SBUtils.__Global.SetLength(ref FSpool, 0);
			
			LCPParams = new SBCryptoProv.TElCPParameters();
			try
			{
				AdjustContextProps(LCPParams);
				FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoVerifyDetached, 29707, LCPParams).VerifyInit(29707, FKeyMaterial.FCryptoKey, Signature, Index, SigSize, LCPParams, null, null);
			}
			finally
			{
				LCPParamsObj = LCPParams;
				SBUtils.__Global.FreeAndNil(ref LCPParamsObj);
			}
		}
		
		protected internal override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			int i, j;
			byte[] v;
			
			v = null;
			
			SBCryptoProv.TElCustomCryptoProvider  __with1 = FContext.CryptoProvider;
			i = 0;
			// The null-buffer call reports in i how much output this chunk needs; the second call
			// appends it at offset j.
			__with1.VerifyUpdate(FContext, Buffer, Index, Size, ref v, 0, ref i, null, null, null);
			j = (FSpool != null ? ((Array) FSpool).Length : 0);
			SBUtils.__Global.SetLength(ref FSpool, j + i);
			__with1.VerifyUpdate(FContext, Buffer, Index, Size, ref FSpool, j, ref i, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, j + i);
		}
		
		protected internal override TSBPublicKeyVerificationResult VerifyFinal()
		{
			TSBPublicKeyVerificationResult result;
			int i, j;
			int Ret;
			byte[] v;
			
			v = null;
			
			SBCryptoProv.TElCustomCryptoProvider  __with1 = FContext.CryptoProvider;
			j = 0;
			// Asks first for the size of any final output so FSpool can grow before the call whose
			// return code gives the verdict.
			__with1.VerifyFinal(FContext, ref v, 0, ref j, null, null, null);
			i = (FSpool != null ? ((Array) FSpool).Length : 0);
			SBUtils.__Global.SetLength(ref FSpool, i + j);
			Ret = __with1.VerifyFinal(FContext, ref FSpool, i, ref j, null, null, null);
			// Maps the provider's code to a result: 0 success, 1 bad signature, 2 key not found,
			// and any other value a general failure.
			switch (Ret)
			{
				case 0:
					result = TSBPublicKeyVerificationResult.pkvrSuccess;
					break;
				case 1:
					result = TSBPublicKeyVerificationResult.pkvrInvalidSignature;
					break;
				case 2:
					result = TSBPublicKeyVerificationResult.pkvrKeyNotFound;
					break;
				default:
					result = TSBPublicKeyVerificationResult.pkvrFailure;
					break;
			}
			SBUtils.__Global.SetLength(ref FSpool, i + j);
			// Output is written and the context released whatever the verdict, so a failed check
			// also ends the operation.
			WriteToOutput(FSpool, 0, (FSpool != null ? ((Array) FSpool).Length : 0));
			
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			return result;
		}
		
		protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
		{
			int Result;
			int Size;
			
			// Only the detached sign and verify operations are accepted; the four attached or
			// encryption operations throw at once.
			if ((Operation == TSBPublicKeyOperation.pkoEncrypt)
				|| (Operation == TSBPublicKeyOperation.pkoDecrypt)
				|| (Operation == TSBPublicKeyOperation.pkoSign)
				|| (Operation == TSBPublicKeyOperation.pkoVerify))
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			
			if (!(KeyMaterial is TElEdDSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Invalid key material type");
			}
			
			if ((Operation == TSBPublicKeyOperation.pkoSignDetached) && !FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			
			if (Operation == TSBPublicKeyOperation.pkoSignDetached)
			{
				// The signature size comes from the key length: the public share is used first,
				// and the secret share when the public one is empty.
				Size = (((TElEdDSAKeyMaterial) FKeyMaterial).PublicShare != null ? ((Array) ((TElEdDSAKeyMaterial) FKeyMaterial).PublicShare).Length : 0);
				if (Size == 0)
				{
					Size = (((TElEdDSAKeyMaterial) FKeyMaterial).SecretShare != null ? ((Array) ((TElEdDSAKeyMaterial) FKeyMaterial).SecretShare).Length : 0);
				}
				// The estimate is twice the share length: a 32-byte share gives 64 and a 57-byte
				// share gives 114. Any other length, including zero from two empty shares, throws.
				if (Size == 32)
				{
					Result = ((2 * 32) + 0);
				}
				else
				{
					if (Size == 57)
					{
						Result = ((2 * 57) + 0);
					}
					else
					{
						throw new EElPublicKeyCryptoError("Bad key material");
					}
				}
			}
			else
			{
				// Detached verification produces no signature, so its estimate is zero.
				Result = 0;
			}
			
			return Result;
		}
		
		protected internal static bool IsAlgorithmSupported(int Alg)
		{
			return IsSupportedAlgorithm(TElEdDSAPublicKeyCrypto.MetaClass.Instance, Alg);
		}
		
		protected internal static bool IsAlgorithmSupported(byte[] OID)
		{
			return IsSupportedAlgorithm(TElEdDSAPublicKeyCrypto.MetaClass.Instance, OID);
		}
		
		protected internal static string GetName()
		{
			return GetAlgorithmName(TElEdDSAPublicKeyCrypto.MetaClass.Instance);
		}
		
		protected internal static string GetDescription()
		{
			return GetAlgorithmDescription(TElEdDSAPublicKeyCrypto.MetaClass.Instance);
		}
		
		/// <summary>
		/// Restores binary input and output encodings and marks input as raw data rather than a
		/// hash; the main constructor calls it last.
		/// </summary>
		protected internal void Reset()
		{
			FInputIsHash = false;
			FInputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			FOutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
		}
		
		protected internal override void AdjustContextProps(SBCryptoProv.TElCPParameters Params)
		{
			bool EdDSAHashed;
			
			base.AdjustContextProps(Params);
			
			// The OID decides first: a prehash OID forces hashed mode and a plain Ed25519 or Ed448
			// OID forces plain mode. Only other supported OIDs fall back on FVariant. For example,
			// an instance built with SB_OID_EDDSA_SIGNATURE and Variant set to edvEd448ph runs
			// hashed.
			if ((SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED25519_PH) || SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED448_PH)))
			{
				EdDSAHashed = true;
			}
			else
			{
				if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED25519) || SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED448))
				{
					EdDSAHashed = false;
				}
				else
				{
					EdDSAHashed = ((FVariant == SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519ph)
						|| (FVariant == SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448ph));
				}
			}
			
			// Both properties are added after the base class properties, so the provider receives
			// the hashed flag and the current context bytes whenever a context opens.
			Params.Add((byte[])(SBCryptoProv.__Global.SB_CTXPROP_EDDSA_HASHED_EDDSA), SBCryptoProvUtils.__Global.GetBufferFromBool(EdDSAHashed), 0);
			Params.Add((byte[])(SBCryptoProv.__Global.SB_CTXPROP_EDDSA_CONTEXT), FContextData, 0);
		}
		
		protected internal override bool GetSupportsEncryption()
		{
			bool result = false;
			return result;
		}
		
		protected internal override bool GetSupportsSigning()
		{
			bool result = true;
			return result;
		}
		
		protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
		{
			// While an operation is running the new key material is ignored without any error, so
			// the key in use cannot change mid-operation.
			if (FBusy)
			{
				return;
			}
			
			// Material that is not EdDSA is rejected, and the current key stays in place.
			if (!(Material is TElEdDSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			
			FKeyMaterial = Material;
		}
		
		/// <summary>
		/// Ignored while busy. Otherwise it stores a copy of Value and, if a context is already
		/// open, also pushes Value to that context so it takes effect without a new Init.
		/// </summary>
		protected internal void SetContextData(byte[] Value)
		{
			if (FBusy)
			{
				return;
			}
			
			FContextData =  SBBufferUtils.__Global.CloneArray(Value);
			if (FContext != null)
			{
				FContext.SetContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_EDDSA_CONTEXT), Value);
			}
		}
		
		public TElEdDSAPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : this(OID, null, CryptoProvider)
		{
		}
		
		/// <summary>
		/// Maps the algorithm number to an OID before the support check, so an algorithm with no
		/// matching OID fails there.
		/// </summary>
		public TElEdDSAPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : this(SBConstants.__Global.GetOIDBySigAlgorithm(Alg), null, CryptoProvider)
		{
		}
		
		public TElEdDSAPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : this((byte[])(SBConstants.__Global.SB_OID_EDDSA_ED25519), CryptoProvider)
		{
		}
		
		public TElEdDSAPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider)
		{
			// Rejects unsupported OIDs with the OID in readable form in the message before any
			// field is set.
			if (!GetMetaClass().IsAlgorithmSupported(OID))
			{
				throw new EElPublicKeyCryptoError(System.String.Format("Unsupported algorithm: {0}", new object[]{ SBStrUtils.__Global.OIDToStr(OID) }));
			}
			
			FOID =  OID;
			// The hash algorithm comes from the signature algorithm linked to this OID.
			FHashAlg = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(SBConstants.__Global.GetSigAlgorithmByOID(OID));
			
			// Ed25519 is the default, so the public key and signature OIDs, which match none of
			// the four branches below, keep this variant.
			FVariant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519;
			
			if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED25519))
			{
				FVariant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519;
			}
			else if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED25519_PH))
			{
				FVariant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519ph;
			}
			else if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED448))
			{
				FVariant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448;
			}
			else if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED448_PH))
			{
				FVariant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448ph;
			}
			
			Reset();
		}
		
		public TElEdDSAPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this((byte[])(SBConstants.__Global.SB_OID_EDDSA_ED25519), Manager, CryptoProvider)
		{
		}
		
		public override void Destroy()
		{
			// Releases the OID and spool arrays before the base class cleans up.
			SBUtils.__Global.ReleaseArrays(ref FOID, ref FSpool);
			base.Destroy();
		}
		
		public override void LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			// Only an EdDSA algorithm identifier is accepted; its variant replaces FVariant, while
			// FOID and FHashAlg stay as the constructor set them.
			if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElEdDSAAlgorithmIdentifier)
			{
				FVariant = ((TElEdDSAAlgorithmIdentifier) AlgorithmIdentifier).Variant;
			}
			else
			{
				throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
			}
		}
		
		public override void SaveParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			// Saving parameters is not supported: it throws for every identifier.
			throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
		}
		
		public byte[] ContextData
		{
			get
			{
				return FContextData;
			}

			set
			{
				// Goes through SetContextData, so a write made while busy is dropped and an open
				// context is updated.
				SetContextData(value);
			}
		}
		public SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant Variant
		{
			get
			{
				return FVariant;
			}

			set
			{
				// Writes FVariant directly, with no busy check; the change affects hashing only
				// for instances whose OID is none of the four variant OIDs.
				FVariant = value;
			}
		}
		
		public override TElPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElEdDSAPublicKeyCrypto.MetaClass.Instance;
		}

		protected internal static bool IsSupportedAlgorithm(TElPublicKeyCrypto.MetaClass Meta, int Alg)
		{
			// Accepts exactly seven algorithm numbers. The constructors take OIDs, and this list
			// only answers support queries by number.
			return ((Alg == 88)
				|| (Alg == 89)
				|| (Alg == 90)
				|| (Alg == 91)
				|| (Alg == 93)
				|| (Alg == 92)
				|| (Alg == 29707));
		}

		protected internal static bool IsSupportedAlgorithm(TElPublicKeyCrypto.MetaClass Meta, byte[] OID)
		{
			// Accepts the four variant OIDs and the generic EdDSA public key and signature OIDs;
			// the constructor falls back to Ed25519 for the last two.
			return (((((SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED25519)
				|| SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED25519_PH))
				|| SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED448))
				|| SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED448_PH))
				|| SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_PUBLIC_KEY))
				|| SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_SIGNATURE));
		}

		protected internal static string GetAlgorithmName(TElPublicKeyCrypto.MetaClass Meta)
		{
			return "EdDSA";
		}

		protected internal static string GetAlgorithmDescription(TElPublicKeyCrypto.MetaClass Meta)
		{
			return "Implements EdDSA signing functionality";
		}
		
		/// <summary>
		/// Class-level descriptor that registries can use to ask about support and create instances
		/// without a constructor call.
		/// </summary>
		public class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			public static readonly TElEdDSAPublicKeyCrypto.MetaClass Instance;
			
			protected internal MetaClass() : base()
			{
			}

			/// <summary>
			/// The static constructor builds the single shared Instance that every static helper of
			/// the outer class passes along.
			/// </summary>
			static MetaClass()
			{
				Instance = new TElEdDSAPublicKeyCrypto.MetaClass();
			}

			public override System.Type ActualType()
			{
				return typeof(TElEdDSAPublicKeyCrypto);
			}

			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				return TElEdDSAPublicKeyCrypto.IsSupportedAlgorithm(this, Alg);
			}

			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				return TElEdDSAPublicKeyCrypto.IsSupportedAlgorithm(this, OID);
			}

			protected internal override string GetName()
			{
				return TElEdDSAPublicKeyCrypto.GetAlgorithmName(this);
			}

			protected internal override string GetDescription()
			{
				return TElEdDSAPublicKeyCrypto.GetAlgorithmDescription(this);
			}

			public override object Create(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElEdDSAPublicKeyCrypto(OID, CryptoProvider);
			}

			public override object Create(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElEdDSAPublicKeyCrypto(Alg, CryptoProvider);
			}

			public override object Create(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElEdDSAPublicKeyCrypto(CryptoProvider);
			}

			public override object Create(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElEdDSAPublicKeyCrypto(OID, Manager, CryptoProvider);
			}

			public override object Create(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				// Maps the algorithm number to an OID here, because the constructor that also
				// takes a manager needs an OID.
				return new TElEdDSAPublicKeyCrypto(SBConstants.__Global.GetOIDBySigAlgorithm(Alg), Manager, CryptoProvider);
			}

			public override object Create(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElEdDSAPublicKeyCrypto(Manager, CryptoProvider);
			}

			public override object Create()
			{
				return new TElEdDSAPublicKeyCrypto();
			}

		}
	}
}
