/*
 * Runs ML-KEM encapsulation and decapsulation through the generic public-key crypto
 * Init/Update/Final pipeline by handing each step to a crypto provider context. Each Init method
 * checks the key material, clears the spool and shared secret, and opens FContext. The Update and
 * Final methods append provider output to FSpool, and they depend on FContext, so an Init call
 * must come first. Final reads the shared secret from the context, writes the spool to the output
 * and releases the context, after which the SharedSecret property returns the secret. The nested
 * MetaClass singleton answers which algorithms are supported and builds instances.
 */
using System;
using SBUtils;
using SBConstants;
using SBBufferUtils;
using SBASN1;
using SBASN1Tree;
using SBSymmetricCrypto;
using SBStrUtils;
using SBCryptoProv;
using SBAlgorithmIdentifier;
using SBEncoding;
using System.Runtime.CompilerServices;
namespace SBPublicKeyCrypto
{
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElMLKEMPublicKeyCrypto : TElPublicKeyCrypto
	{
		/// <summary>
		/// OID chosen at construction or by LoadParameters; the constructor accepts only OIDs that
		/// CheckAlgorithmOid approves.
		/// </summary>
		protected internal byte[] FOID;
		/// <summary>
		/// Collects provider output across Update and Final calls until Final writes it out in one
		/// piece.
		/// </summary>
		protected internal byte[] FSpool;
		/// <summary>
		/// Set by EncryptFinal or DecryptFinal from the context property, and cleared by each Init
		/// and by Reset.
		/// </summary>
		protected internal byte[] FSharedSecret;

		protected internal override void EncryptInit()
		{
			// Both the type and the presence of a public half are checked, because encapsulation
			// needs the public key.
			if ((!(FKeyMaterial is TElMLKEMKeyMaterial)))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if (!(FKeyMaterial.PublicKey))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			// Clearing here keeps output and a secret from a previous operation out of this one.
			SBUtils.__Global.SetLength(ref FSpool, 0);
			SBUtils.__Global.SetLength(ref FSharedSecret, 0);
			SBCryptoProv.TElCPParameters VParams = new SBCryptoProv.TElCPParameters();
			try
			{
				// The same algorithm id is used both to pick the provider and to open the context.
				FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoEncrypt, 29709, VParams).EncryptInit(29709, 0, FKeyMaterial.FCryptoKey, VParams, null, null);
			}
			finally
			{
				// FreeAndNil takes an object by ref, and C# needs a variable of exactly that type,
				// so VParams goes through a temporary and is cast back.
				object __tmpVParams = VParams;
				SBUtils.__Global.FreeAndNil(ref __tmpVParams);
				VParams = (SBCryptoProv.TElCPParameters)__tmpVParams;
			}
		}

		protected internal override void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			int VLen, VRes;
			byte[] VDummy = null;
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider = FContext.CryptoProvider;
			VRes = 0;
			// The first call passes an empty buffer with VRes 0, so the provider reports in VRes
			// how many bytes it will write.
			CryptoProvider.EncryptUpdate(FContext, Buffer, Index, Size, ref VDummy, 0, ref VRes, null, null, null);
			VLen = ((FSpool == null) ? 0 : FSpool.Length);
			// The spool grows by the reported size, and the second call writes at offset VLen so
			// earlier output stays in place.
			SBUtils.__Global.SetLength(ref FSpool, VLen + VRes);
			CryptoProvider.EncryptUpdate(FContext, Buffer, Index, Size, ref FSpool, VLen, ref VRes, null, null, null);
			// The spool is trimmed to the byte count the second call actually reported, which may
			// be less than the estimate.
			SBUtils.__Global.SetLength(ref FSpool, VLen + VRes);
		}

		protected internal override void EncryptFinal()
		{
			int VLen, VRes;
			byte[] VDummy = null;
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider = FContext.CryptoProvider;
			VRes = 0;
			// Uses the same query-then-write pattern as EncryptUpdate to append any remaining
			// output.
			CryptoProvider.EncryptFinal(FContext, ref VDummy, 0, ref VRes, null, null, null);
			VLen = ((FSpool == null) ? 0 : FSpool.Length);
			SBUtils.__Global.SetLength(ref FSpool, VLen + VRes);
			CryptoProvider.EncryptFinal(FContext, ref FSpool, VLen, ref VRes, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, VLen + VRes);
			// The secret has to be read before ReleaseCryptoContext, which takes FContext by ref
			// and ends the context.
			FSharedSecret = FContext.GetContextProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_SHARED_SECRET, null);
			WriteToOutput(FSpool, 0, ((FSpool == null) ? 0 : FSpool.Length));
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}

		protected internal override void DecryptInit()
		{
			if ((!(FKeyMaterial is TElMLKEMKeyMaterial)))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			// Decapsulation needs the secret half, so this check differs from the one in
			// EncryptInit.
			if (!(FKeyMaterial.SecretKey))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			SBUtils.__Global.SetLength(ref FSpool, 0);
			SBUtils.__Global.SetLength(ref FSharedSecret, 0);
			SBCryptoProv.TElCPParameters VParams = new SBCryptoProv.TElCPParameters();
			try
			{
				FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoDecrypt, 29709, VParams).DecryptInit(29709, 0, FKeyMaterial.FCryptoKey, VParams, null, null);
			}
			finally
			{
				object __tmpVParams = VParams;
				SBUtils.__Global.FreeAndNil(ref __tmpVParams);
				VParams = (SBCryptoProv.TElCPParameters)__tmpVParams;
			}
		}

		protected internal override void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			int VLen, VRes;
			byte[] VDummy = null;
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider = FContext.CryptoProvider;
			VRes = 0;
			// Follows the two-call pattern of EncryptUpdate: query the size, grow the spool, write
			// at the old end, trim.
			CryptoProvider.DecryptUpdate(FContext, Buffer, Index, Size, ref VDummy, 0, ref VRes, null, null, null);
			VLen = ((FSpool == null) ? 0 : FSpool.Length);
			SBUtils.__Global.SetLength(ref FSpool, VLen + VRes);
			CryptoProvider.DecryptUpdate(FContext, Buffer, Index, Size, ref FSpool, VLen, ref VRes, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, VLen + VRes);
		}

		protected internal override void DecryptFinal()
		{
			int VLen, VRes;
			byte[] VDummy = null;
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider = FContext.CryptoProvider;
			VRes = 0;
			CryptoProvider.DecryptFinal(FContext, ref VDummy, 0, ref VRes, null, null, null);
			VLen = ((FSpool == null) ? 0 : FSpool.Length);
			SBUtils.__Global.SetLength(ref FSpool, VLen + VRes);
			CryptoProvider.DecryptFinal(FContext, ref FSpool, VLen, ref VRes, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, VLen + VRes);
			// As in EncryptFinal, the secret is read before the context is released.
			FSharedSecret = FContext.GetContextProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_SHARED_SECRET, null);
			WriteToOutput(FSpool, 0, ((FSpool == null) ? 0 : FSpool.Length));
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}

		/// <summary>
		/// Returns an output size from key lengths alone, so the input arguments do not affect the
		/// answer.
		/// </summary>
		protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
		{
			int Result;
			int VLen;
			switch (Operation)
			{
				case TSBPublicKeyOperation.pkoSign:
				case TSBPublicKeyOperation.pkoVerify:
				case TSBPublicKeyOperation.pkoSignDetached:
				case TSBPublicKeyOperation.pkoVerifyDetached:
					throw new EElPublicKeyCryptoError("Unsupported operation");
				default:
					break;
			}
			if ((!(FKeyMaterial is TElMLKEMKeyMaterial)))
			{
				throw new EElPublicKeyCryptoError("Invalid key material type");
			}
			// The key half is checked against the requested operation before any size is worked
			// out.
			if (((Operation == TSBPublicKeyOperation.pkoEncrypt)) && (!(FKeyMaterial.PublicKey)))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if (((Operation == TSBPublicKeyOperation.pkoDecrypt)) && (!(FKeyMaterial.SecretKey)))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if ((Operation == TSBPublicKeyOperation.pkoEncrypt))
			{
				// The public share sets the size when it is present; otherwise the secret share
				// length is used below.
				VLen = (((FKeyMaterial as TElMLKEMKeyMaterial).PublicShare == null) ? 0 : (FKeyMaterial as TElMLKEMKeyMaterial).PublicShare.Length);
				if (VLen == 0)
				{
					VLen = (((FKeyMaterial as TElMLKEMKeyMaterial).SecretShare == null) ? 0 : (FKeyMaterial as TElMLKEMKeyMaterial).SecretShare.Length);
					// Each secret share length matches one output length: for example, 2400 bytes
					// gives 1088 here, the same result as a 1184-byte public share below.
					if (VLen == 1632)
					{
						Result = 768;
					}
					else if (VLen == 2400)
					{
						Result = 1088;
					}
					else if (VLen == 3168)
					{
						Result = 1568;
					}
					else
						throw new EElPublicKeyCryptoError("Bad key material");
				}
				else if (VLen == 800)
				{
					Result = 768;
				}
				else if (VLen == 1184)
				{
					Result = 1088;
				}
				else if (VLen == 1568)
				{
					Result = 1568;
				}
				else
					throw new EElPublicKeyCryptoError("Bad key material");
			}
			else if (Operation == TSBPublicKeyOperation.pkoDecrypt)
			{
				// Decryption is estimated at a fixed 32 bytes whatever key length is used.
				Result = 32;
			}
			else
				Result = 0;
			return Result;
		}

		protected internal static bool IsAlgorithmSupported(byte[] OID)
		{
			// The static queries go through MetaClass.Instance to the same Check and Read methods
			// that the metaclass overrides use, so both answer alike.
			return CheckAlgorithmOid(MetaClass.Instance, OID);
		}

		protected internal new static bool IsAlgorithmSupported(int Alg)
		{
			return CheckAlgorithmId(MetaClass.Instance, Alg);
		}

		protected internal new static string GetName()
		{
			return ReadAlgorithmName(MetaClass.Instance);
		}

		protected internal new static string GetDescription()
		{
			return ReadAlgorithmDescription(MetaClass.Instance);
		}

		/// <summary>
		/// Restores binary encodings and empty buffers; the constructor calls it after setting the
		/// fields.
		/// </summary>
		protected internal void Reset()
		{
			FInputIsHash = false;
			FInputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			FOutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			SBUtils.__Global.SetLength(ref FSpool, 0);
			SBUtils.__Global.SetLength(ref FSharedSecret, 0);
		}

		protected internal override bool GetSupportsEncryption()
		{
			bool Result = true;
			return Result;
		}

		protected internal override bool GetSupportsSigning()
		{
			bool Result = false;
			return Result;
		}

		protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
		{
			// While FBusy is set, the call returns without changing the key material or raising an
			// error.
			if (FBusy)
			{
				return;
			}
			if ((!(Material is TElMLKEMKeyMaterial)))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			FKeyMaterial = Material;
		}

		protected internal byte[] GetSharedSecret()
		{
			// Returns the result of CloneArray rather than the field itself.
			byte[] Result = SBBufferUtils.__Global.CloneArray(FSharedSecret);
			return Result;
		}

		public TElMLKEMPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: this(OID, null, CryptoProvider)
		{
		}

		/// <summary>
		/// The id is turned into an OID and then checked as an OID, so CheckAlgorithmId is not
		/// consulted here.
		/// </summary>
		public TElMLKEMPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: this(SBConstants.__Global.GetOIDByAlgorithm(Alg), null, CryptoProvider)
		{
		}

		/// <summary>
		/// With no OID given, this constructor and the Manager-only one below fall back to
		/// SB_OID_MLKEM_512.
		/// </summary>
		public TElMLKEMPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: this(SBConstants.__Global.SB_OID_MLKEM_512, CryptoProvider)
		{
		}

		public TElMLKEMPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(Manager, CryptoProvider)
		{
			// Uses the virtual GetMetaClass, so an unsupported OID makes the constructor throw
			// before any field is set.
			if (!(GetMetaClass().IsAlgorithmSupported(OID)))
			{
				throw new EElPublicKeyCryptoError(string.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.OIDToStr(OID)));
			}
			FOID = OID;
			FSpool = SBUtils.__Global.EmptyArray();
			FSharedSecret = SBUtils.__Global.EmptyArray();
			Reset();
		}

		public TElMLKEMPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: this(SBConstants.__Global.SB_OID_MLKEM_512, Manager, CryptoProvider)
		{
		}

		public override void Destroy()
		{
			// Arrays are released before the base Destroy runs.
			SBUtils.__Global.ReleaseArrays(ref FOID, ref FSpool, ref FSharedSecret);
			base.Destroy();
		}

		public override void LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			// Only an ML-KEM identifier is accepted, and its AlgorithmOID replaces FOID through
			// CloneArray.
			if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElMLKEMAlgorithmIdentifier)
			{
				FOID = SBBufferUtils.__Global.CloneArray((AlgorithmIdentifier as SBAlgorithmIdentifier.TElMLKEMAlgorithmIdentifier).AlgorithmOID);
			}
			else
				throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
		}

		public override void SaveParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
		}

		public byte[] SharedSecret
		{
			get
			{
				return GetSharedSecret();
			}
		}

		public override TElPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		protected internal static bool CheckAlgorithmId(TElPublicKeyCrypto.MetaClass _, int Alg)
		{
			// Accepts four numeric ids, including 29709, the value the Init methods pass to the
			// provider.
			bool Result = ((Alg == 102) || (Alg == 103) || (Alg == 104) || (Alg == 29709));
			return Result;
		}

		protected internal static bool CheckAlgorithmOid(TElPublicKeyCrypto.MetaClass _, byte[] OID)
		{
			// Only the three ML-KEM OID constants pass, and they are compared by content rather
			// than by reference.
			bool Result = ((SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MLKEM_512)) || (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MLKEM_768)) || (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MLKEM_1024)));
			return Result;
		}

		protected internal static string ReadAlgorithmName(TElPublicKeyCrypto.MetaClass _)
		{
			string Result = "ML-KEM";
			return Result;
		}

		protected internal static string ReadAlgorithmDescription(TElPublicKeyCrypto.MetaClass _)
		{
			string Result = "Implements ML-KEM key encapsulation/decapsulation functionality";
			return Result;
		}

		/// <summary>
		/// Singleton metaclass that ties the class-level algorithm queries and factory methods to
		/// TElMLKEMPublicKeyCrypto.
		/// </summary>
		public class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			public static readonly MetaClass Instance;

			protected internal MetaClass()
			{
			}

			static MetaClass()
			{
				// The static constructor creates Instance once, before its first use.
				Instance = new MetaClass();
			}

			public override System.Type ActualType()
			{
				return typeof(TElMLKEMPublicKeyCrypto);
			}

			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				return TElMLKEMPublicKeyCrypto.CheckAlgorithmOid(this, OID);
			}

			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				return TElMLKEMPublicKeyCrypto.CheckAlgorithmId(this, Alg);
			}

			protected internal override string GetName()
			{
				return TElMLKEMPublicKeyCrypto.ReadAlgorithmName(this);
			}

			protected internal override string GetDescription()
			{
				return TElMLKEMPublicKeyCrypto.ReadAlgorithmDescription(this);
			}

			public override object Create(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElMLKEMPublicKeyCrypto(OID, CryptoProvider);
			}

			public override object Create(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElMLKEMPublicKeyCrypto(Alg, CryptoProvider);
			}

			public override object Create(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElMLKEMPublicKeyCrypto(CryptoProvider);
			}

			public override object Create(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElMLKEMPublicKeyCrypto(OID, Manager, CryptoProvider);
			}

			/// <summary>
			/// This overload turns the id into an OID itself before calling the OID-and-Manager
			/// constructor.
			/// </summary>
			public override object Create(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElMLKEMPublicKeyCrypto(SBConstants.__Global.GetOIDByAlgorithm(Alg), Manager, CryptoProvider);
			}

			public override object Create(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElMLKEMPublicKeyCrypto(Manager, CryptoProvider);
			}

			/// <summary>
			/// With no arguments, this overload relies on the default SB_OID_MLKEM_512 constructor.
			/// </summary>
			public override object Create()
			{
				return new TElMLKEMPublicKeyCrypto();
			}
		}
	}
}
