/*
 * Adapts ML-DSA signing and verification to the generic public-key crypto pipeline, handing each
 * stage to a crypto provider picked by GetSuitableCryptoProvider. Calls must run SignInit or
 * VerifyInit, then any number of updates, then the matching final call. Init empties FSpool and
 * opens FContext, each update appends whatever the provider emits to FSpool, and the final call
 * writes the whole spool to output and releases the context. The OID set at construction or by
 * LoadParameters decides whether pre-hash mode is on. The context bytes, hash OID and pre-hash
 * flag reach the provider through AdjustContextProps at Init, or through the setters if a context
 * is already open.
 */
using System;

using SBConstants;
using SBSymmetricCrypto;
using SBAlgorithmIdentifier;
using SBPublicKeyCrypto;
using SBUtils;
using SBRDN;
using SBStrUtils;
using SBCryptoProv;
using SBCryptoProvUtils;
using SBBufferUtils;

namespace SBPublicKeyCrypto
{
    [SBTypes.PopulateAsyncMethods(true)]

    public partial class TElMLDSAPublicKeyCrypto : TElPublicKeyCrypto
    {
        /// <summary>
        /// Algorithm OID passed to the provider at every Init; the constructor and LoadParameters
        /// also derive FHashMLDSA and FHashAlg from it.
        /// </summary>
        protected internal byte[] FOID;
        /// <summary>
        /// Collects provider output across update and final calls; each Init empties it, and the
        /// final call writes it out in full.
        /// </summary>
        protected internal byte[] FSpool;
        /// <summary>
        /// Bytes sent to the provider under SB_CTXPROP_MLDSA_CONTEXT; the constructor starts it as
        /// an empty array.
        /// </summary>
        protected internal byte[] FContextData;
        protected internal byte[] FHashFuncOID;
        /// <summary>
        /// Pre-hash flag, set by the constructor only for the three HASH_MLDSA_*_SHA512 OIDs; it
        /// can be changed afterwards through HashMLDSA.
        /// </summary>
        protected internal bool FHashMLDSA;
        /// <summary>
        /// Rejects material that is not ML-DSA or has no secret key, so a public-only key fails
        /// here rather than inside the provider. The parameter list built by AdjustContextProps is
        /// freed in the finally block whether or not the provider's SignInit throws.
        /// </summary>
        protected internal override void SignInit(bool Detached)
        {
	{
		if (!(FKeyMaterial is TElMLDSAKeyMaterial))
		{
			throw new EElPublicKeyCryptoError("Bad key material");
		};
		if (!FKeyMaterial.SecretKey)
		{
			throw new EElPublicKeyCryptoError("Bad key material");
		};
		// Drops output left from an earlier operation so it is not written ahead of the new
		// signature.
		SBUtils.__Global.SetLength(ref FSpool, 0);
		SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
		try
		{
			AdjustContextProps(Params);
			// SignUpdate and SignFinal read the provider from the context stored here, so they
			// depend on SignInit having run first.
			FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoSignDetached, 29708, Params).SignInit(FOID, null, FKeyMaterial.FCryptoKey, Detached, Params, null, null);

		}
		finally
		{
			// FreeAndNil takes a ref object, so Params goes through a temporary object variable
			// and is cast back from whatever FreeAndNil leaves in it.
			object TempObj = Params;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			Params = (SBCryptoProv.TElCPParameters)TempObj;
		};
	}
        }

        protected internal override void SignUpdate(byte[] Buffer, int Index, int Size)
        {
	{
		int AdvStart;
		int AdvOutSize;
		byte[] NullArray = null;
		SBCryptoProv.TElCustomCryptoProvider Provider = FContext.CryptoProvider;
		AdvOutSize = 0;
		// The first call passes a null buffer with AdvOutSize at zero to learn how many bytes this
		// chunk will produce.
		Provider.SignUpdate(FContext, Buffer, Index, Size, ref NullArray, 0, ref AdvOutSize, null, null, null);
		AdvStart = (FSpool != null ? FSpool.Length : 0);
		// Grows the spool so new output lands after the bytes already held. For example, 10
		// spooled bytes and a reported 0 leave the length at 10.
		SBUtils.__Global.SetLength(ref FSpool, AdvStart + AdvOutSize);
		Provider.SignUpdate(FContext, Buffer, Index, Size, ref FSpool, AdvStart, ref AdvOutSize, null, null, null);
		// Trims the spool to the count the second call reports, which can be smaller than the
		// first call's estimate.
		SBUtils.__Global.SetLength(ref FSpool, AdvStart + AdvOutSize);
	}
        }

        protected internal override void SignFinal()
        {
	{
		int AdvStart;
		int AdvOutSize;
		byte[] NullArray = null;
		SBCryptoProv.TElCustomCryptoProvider Provider = FContext.CryptoProvider;
		AdvOutSize = 0;
		Provider.SignFinal(FContext, ref NullArray, 0, ref AdvOutSize, null, null, null);
		AdvStart = (FSpool != null ? FSpool.Length : 0);
		SBUtils.__Global.SetLength(ref FSpool, AdvStart + AdvOutSize);
		Provider.SignFinal(FContext, ref FSpool, AdvStart, ref AdvOutSize, null, null, null);
		SBUtils.__Global.SetLength(ref FSpool, AdvStart + AdvOutSize);
		// The spool holds bytes from every update plus the final call, and it is written out in
		// one piece. The context is released afterwards, so another signature needs a new
		// SignInit.
		WriteToOutput(FSpool, 0, FSpool != null ? FSpool.Length : 0);
		FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
	}
        }

        /// <summary>
        /// Same checks as SignInit, except that a public key is required. The signature goes to the
        /// provider here at Init, so updates carry only message data.
        /// </summary>
        protected internal override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
        {
	{
		if (!(FKeyMaterial is TElMLDSAKeyMaterial))
		{
			throw new EElPublicKeyCryptoError("Bad key material");
		};
		if (!FKeyMaterial.PublicKey)
		{
			throw new EElPublicKeyCryptoError("Bad key material");
		};
		SBUtils.__Global.SetLength(ref FSpool, 0);
		SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
		try
		{
			AdjustContextProps(Params);
			FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoVerifyDetached, 29708, Params).VerifyInit(FOID, null, FKeyMaterial.FCryptoKey, Signature, Index, SigSize, Params, null, null);

		}
		finally
		{
			object TempObj = Params;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			Params = (SBCryptoProv.TElCPParameters)TempObj;
		};
	}
        }

        protected internal override void VerifyUpdate(byte[] Buffer, int Index, int Size)
        {
	{
		int AdvStart;
		int AdvOutSize;
		byte[] NullArray = null;
		SBCryptoProv.TElCustomCryptoProvider Provider = FContext.CryptoProvider;
		AdvOutSize = 0;
		Provider.VerifyUpdate(FContext, Buffer, Index, Size, ref NullArray, 0, ref AdvOutSize, null, null, null);
		AdvStart = (FSpool != null ? FSpool.Length : 0);
		SBUtils.__Global.SetLength(ref FSpool, AdvStart + AdvOutSize);
		Provider.VerifyUpdate(FContext, Buffer, Index, Size, ref FSpool, AdvStart, ref AdvOutSize, null, null, null);
		SBUtils.__Global.SetLength(ref FSpool, AdvStart + AdvOutSize);
	}
        }

        protected internal override TSBPublicKeyVerificationResult VerifyFinal()
        {
	{
		TSBPublicKeyVerificationResult result;
		int AdvStart, AdvOutSize, Res;
		byte[] NullArray = null;
		SBCryptoProv.TElCustomCryptoProvider Provider = FContext.CryptoProvider;
		AdvOutSize = 0;
		// Size probe with a null buffer, the same two-call pattern the update methods use.
		Provider.VerifyFinal(FContext, ref NullArray, 0, ref AdvOutSize, null, null, null);
		AdvStart = (FSpool != null ? FSpool.Length : 0);
		SBUtils.__Global.SetLength(ref FSpool, AdvStart + AdvOutSize);
		// Only the return code of this second call decides the verification result.
		Res = Provider.VerifyFinal(FContext, ref FSpool, AdvStart, ref AdvOutSize, null, null, null);
		// Provider codes map as 0 success, 1 invalid signature and 2 key not found. Any other
		// value, for example 5, becomes pkvrFailure.
		switch (Res)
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

		};
		SBUtils.__Global.SetLength(ref FSpool, AdvStart + AdvOutSize);
		// When the final call returns normally, output is written and the context released
		// whatever the result, so a failed check still needs a new VerifyInit.
		WriteToOutput(FSpool, 0, FSpool != null ? FSpool.Length : 0);
		FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		return result;
	}
        }

        /// <summary>
        /// Encrypt, decrypt, plain sign and plain verify throw. Detached signing gets a size taken
        /// from the key lengths, and any other operation, such as detached verify, returns 0.
        /// </summary>
        protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
        {
	{
		int KeyLen;
		int outResult;
		if (Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt || Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt || Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign || Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify)
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		};
		if (!(KeyMaterial is TElMLDSAKeyMaterial))
		{
			throw new EElPublicKeyCryptoError("Invalid key material type");
		};
		if ((Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached) && (!FKeyMaterial.SecretKey))
		{
			throw new EElPublicKeyCryptoError("Bad key material");
		};
		if (Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached)
		{
			// The public share length is tried first; the secret share is used only when the
			// public share is null or empty.
			KeyLen = ((TElMLDSAKeyMaterial)FKeyMaterial).PublicShare != null ? ((TElMLDSAKeyMaterial)FKeyMaterial).PublicShare.Length : 0;
			if (KeyLen == 0)
			{
				KeyLen = ((TElMLDSAKeyMaterial)FKeyMaterial).SecretShare != null ? ((TElMLDSAKeyMaterial)FKeyMaterial).SecretShare.Length : 0;
				// Secret share lengths 2560, 4032 and 4896 give 2420, 3309 and 4627; any other
				// length throws. For example, a key holding only a 4032-byte secret share gives
				// 3309.
				if (KeyLen == 2560)
				{
					outResult = 2420;
				}
				else if (KeyLen == 4032)
				{
					outResult = 3309;
				}
				else if (KeyLen == 4896)
				{
					outResult = 4627;
				}
				else
				{
					throw new EElPublicKeyCryptoError("Bad key material");
				};
			}
			else if (KeyLen == 1312)
			{
				// A 1312-byte public share gives 2420, the same as a 2560-byte secret share; 1952
				// and 2592 pair with 4032 and 4896 in the same way.
				outResult = 2420;
			}
			else if (KeyLen == 1952)
			{
				outResult = 3309;
			}
			else if (KeyLen == 2592)
			{
				outResult = 4627;
			}
			else
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			};
		}
		else
		{
			outResult = 0;
		};
		return outResult;
	}
        }

        /// <summary>
        /// These static forwarders reach the MetaClass singleton's routines, so support can be
        /// checked without an instance.
        /// </summary>
        protected internal static bool IsAlgorithmSupported(int Alg)
        {
            return IsSupportedAlgorithmCode(TElMLDSAPublicKeyCrypto.MetaClass.Instance, Alg);
        }

        protected internal static bool IsAlgorithmSupported(byte[] OID)
        {
            return IsSupportedAlgorithmOid(TElMLDSAPublicKeyCrypto.MetaClass.Instance, OID);
        }

        protected internal static string GetName()
        {
            return GetDisplayName(TElMLDSAPublicKeyCrypto.MetaClass.Instance);
        }

        protected internal static string GetDescription()
        {
            return GetSummaryText(TElMLDSAPublicKeyCrypto.MetaClass.Instance);
        }

        /// <summary>
        /// Marks the input as raw message data rather than a hash and sets both encodings to
        /// binary; the constructor calls this as its last step.
        /// </summary>
        protected internal void Reset()
        {
		FInputIsHash = false;
		FInputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
		FOutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
        }

        /// <summary>
        /// Base properties are added first, then the three ML-DSA entries. It runs at each Init, so
        /// values set before Init reach the new context; GetBufferFromBool turns the flag into the
        /// buffer form the list takes.
        /// </summary>
        protected internal override void AdjustContextProps(SBCryptoProv.TElCPParameters Params)
        {
	{
		base.AdjustContextProps(Params);
		Params.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID, FHashFuncOID, 0);
		Params.Add(SBCryptoProv.__Global.SB_CTXPROP_MLDSA_HASH_MLDSA, SBCryptoProvUtils.__Global.GetBufferFromBool(FHashMLDSA), 0);
		Params.Add(SBCryptoProv.__Global.SB_CTXPROP_MLDSA_CONTEXT, FContextData, 0);
	}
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

        /// <summary>
        /// While FBusy is set, the call returns and keeps the old material. Otherwise only ML-DSA
        /// material is accepted here; the secret or public key check waits until Init.
        /// </summary>
        protected internal override void SetKeyMaterial(SBPublicKeyCrypto.TElPublicKeyMaterial Material)
        {
		if (FBusy)
		{
			return;
		};
		if (!(Material is TElMLDSAKeyMaterial))
		{
			throw new EElPublicKeyCryptoError("Bad key material");
		};
		FKeyMaterial = Material;
        }

        /// <summary>
        /// While busy, the call has no effect. The field keeps a copy of the array, and an open
        /// context also gets the value so it takes effect during a running operation.
        /// </summary>
        protected internal void SetContextData(byte[] Value)
        {
		if (FBusy)
		{
			return;
		};
		FContextData = SBBufferUtils.__Global.CloneArray(Value);
		if (FContext != null)
		{
			FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_MLDSA_CONTEXT, Value);
		};
        }

        /// <summary>
        /// Follows the same rules as SetContextData: no effect while busy, a copy stored, and the
        /// value pushed to any open context.
        /// </summary>
        protected internal void SetHashFuncOID(byte[] Value)
        {
		if (FBusy)
		{
			return;
		};
		FHashFuncOID = SBBufferUtils.__Global.CloneArray(Value);
		if (FContext != null)
		{
			FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID, Value);
		};
        }

        /// <summary>
        /// Follows the same busy rule; the flag reaches an open context as a buffer from
        /// GetBufferFromBool, the same form AdjustContextProps uses.
        /// </summary>
        protected internal void SetHashMLDSA(bool Value)
        {
		if (FBusy)
		{
			return;
		};
		FHashMLDSA = Value;
		if (FContext != null)
		{
			FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_MLDSA_HASH_MLDSA, SBCryptoProvUtils.__Global.GetBufferFromBool(FHashMLDSA));
		};
        }

        /// <summary>
        /// Each of these constructors chains to the four-argument one with a null manager. The
        /// parameterless form uses SB_OID_MLDSA_44, and the int form turns the code into an OID
        /// through GetOIDByAlgorithm.
        /// </summary>
        public TElMLDSAPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : this(OID, (SBCryptoProv.TElCustomCryptoProviderManager)null, CryptoProvider)
        {
        }

        public TElMLDSAPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : this(SBConstants.__Global.GetOIDByAlgorithm(Alg), (SBCryptoProv.TElCustomCryptoProviderManager)null, CryptoProvider)
        {
        }

        public TElMLDSAPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : this(SBConstants.__Global.SB_OID_MLDSA_44, CryptoProvider)
        {
        }

        public TElMLDSAPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider)
        {
	{
		// The OID must match one of the six OIDs listed in IsSupportedAlgorithmOid; any other
		// throws with the OID in text form.
		if (!(GetMetaClass().IsAlgorithmSupported(OID)))
		{
			throw new EElPublicKeyCryptoError(string.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.OIDToStr(OID)));
		};
		// The caller's array is stored as given, whereas LoadParameters stores a clone.
		FOID = OID;
		FSpool = SBUtils.__Global.EmptyArray();
		FContextData = SBUtils.__Global.EmptyArray();
		// The three SHA512 pre-hash OIDs set the flag and FHashAlg 28934; the three plain OIDs
		// clear the flag and set 32767. For example, SB_OID_MLDSA_65 gives false and 32767. Both
		// branches start the hash OID empty.
		if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_HASH_MLDSA_44_SHA512) || SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_HASH_MLDSA_65_SHA512) || SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_HASH_MLDSA_87_SHA512))
		{
			FHashMLDSA = true;
			FHashAlg = 28934;
			FHashFuncOID = SBUtils.__Global.EmptyArray();
		}
		else
		{
			FHashMLDSA = false;
			FHashAlg = 32767;
			FHashFuncOID = SBUtils.__Global.EmptyArray();
		};
		Reset();
	}
        }

        public TElMLDSAPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this(SBConstants.__Global.SB_OID_MLDSA_44, Manager, CryptoProvider)
        {
        }

        public override void Destroy()
        {
	{
		// Releases the four arrays this class owns before the base class cleans up.
		SBUtils.__Global.ReleaseArrays(ref FOID, ref FSpool, ref FContextData, ref FHashFuncOID);
		base.Destroy();
	}
        }

        public override void LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
        {
	{
		// Only the OID is taken from the identifier. The pre-hash flag and hash algorithm are
		// recalculated from it in the same way as in the constructor.
		if (AlgorithmIdentifier is TElMLDSAAlgorithmIdentifier)
		{
			// The OID is stored as a copy of the identifier's array, and FHashFuncOID keeps its
			// current value.
			FOID = SBBufferUtils.__Global.CloneArray(((TElMLDSAAlgorithmIdentifier)AlgorithmIdentifier).AlgorithmOID);
			if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_HASH_MLDSA_44_SHA512) || SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_HASH_MLDSA_65_SHA512) || SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_HASH_MLDSA_87_SHA512))
			{
				FHashMLDSA = true;
				FHashAlg = 28934;
			}
			else
			{
				FHashMLDSA = false;
				FHashAlg = 32767;
			};
		}
		else
		{
			// Identifiers of any other type throw, and the current OID and flags stay as they
			// were.
			throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
		};
	}
        }

        public override void SaveParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
        {
		throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
        }
        /// <summary>
        /// The getter returns the stored array itself. The setter goes through SetContextData, so
        /// an assignment made while busy is dropped.
        /// </summary>
        public byte[] ContextData
        {
            get
            {
                return FContextData;
            }

            set
            {
                SetContextData(value);
            }

        }

        /// <summary>
        /// Same pattern as ContextData, with SetHashFuncOID copying the value and passing it to any
        /// open context.
        /// </summary>
        public byte[] HashFuncOID
        {
            get
            {
                return FHashFuncOID;
            }

            set
            {
                SetHashFuncOID(value);
            }

        }

        /// <summary>
        /// The setter goes through SetHashMLDSA, so the value can change after construction or
        /// LoadParameters has set it from the OID.
        /// </summary>
        public bool HashMLDSA
        {
            get
            {
                return FHashMLDSA;
            }

            set
            {
                SetHashMLDSA(value);
            }

        }

        public override TElPublicKeyCrypto.MetaClass GetMetaClass()
        {
            return TElMLDSAPublicKeyCrypto.MetaClass.Instance;
        }

        protected internal static bool IsSupportedAlgorithmCode(TElPublicKeyCrypto.MetaClass Self, int Alg)
        {
            
            // Accepts codes 96 through 101 and 29708; 29708 is also the code both Init methods
            // pass to GetSuitableCryptoProvider.
            bool result = ((((((Alg == 96) || (Alg == 97)) || (Alg == 98)) || (Alg == 99)) || (Alg == 100)) || (Alg == 101)) || (Alg == 29708);
            return result;
        }

        protected internal static bool IsSupportedAlgorithmOid(TElPublicKeyCrypto.MetaClass Self, byte[] OID)
        {
            
            // Compares by content, so any array with the same bytes as one of the six OIDs
            // matches, whatever its instance.
            bool result = ((((((SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MLDSA_44) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MLDSA_65)) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MLDSA_87)) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_HASH_MLDSA_44_SHA512)) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_HASH_MLDSA_65_SHA512)) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_HASH_MLDSA_87_SHA512)));
            return result;
        }

        protected internal static string GetDisplayName(TElPublicKeyCrypto.MetaClass Self)
        {
            
            string result = "ML-DSA";
            return result;
        }

        protected internal static string GetSummaryText(TElPublicKeyCrypto.MetaClass Self)
        {
            
            string result = "Implements ML-DSA signing functionality";
            return result;
        }

        /// <summary>
        /// The singleton is built once in the static constructor. The Create overloads forward to
        /// the matching constructors, so objects made through the factory pass the same OID check.
        /// </summary>
        public class MetaClass : TElPublicKeyCrypto.MetaClass
        {
            public static readonly TElMLDSAPublicKeyCrypto.MetaClass Instance;
            protected internal MetaClass()
            {
            }

            static MetaClass()
            {
                Instance = new TElMLDSAPublicKeyCrypto.MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElMLDSAPublicKeyCrypto);
            }

            protected internal override bool IsAlgorithmSupported(int Alg)
            {
                return IsSupportedAlgorithmCode(this, Alg);
            }

            protected internal override bool IsAlgorithmSupported(byte[] OID)
            {
                return IsSupportedAlgorithmOid(this, OID);
            }

            protected internal override string GetName()
            {
                return GetDisplayName(this);
            }

            protected internal override string GetDescription()
            {
                return GetSummaryText(this);
            }

            public override object Create(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElMLDSAPublicKeyCrypto(OID, CryptoProvider);
                }

            public override object Create(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElMLDSAPublicKeyCrypto(Alg, CryptoProvider);
                }

            public override object Create(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElMLDSAPublicKeyCrypto(CryptoProvider);
                }

            public override object Create(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElMLDSAPublicKeyCrypto(OID, Manager, CryptoProvider);
                }

            public override object Create(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                // No constructor takes a code together with a manager, so the code is turned into
                // an OID here before the four-argument constructor is called.
                return new TElMLDSAPublicKeyCrypto(SBConstants.__Global.GetOIDByAlgorithm(Alg), Manager, CryptoProvider);
                }

            public override object Create(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElMLDSAPublicKeyCrypto(Manager, CryptoProvider);
                }

            public override object Create()
            {
                return new TElMLDSAPublicKeyCrypto();
                }

        }

    }
}
