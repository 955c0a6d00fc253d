// Written from its callers (TElPublicKeyCryptoFactory and the X.509 path's signature check): the RSA public-key crypto is
// absent from the first commit. Written after its first-commit sibling TElECDSAPublicKeyCrypto, for the verification the
// built code calls: PKCS#1 v1.5 signatures, the data hashed by the provider (or given as a hash with InputIsHash), the hash
// taken from the signature OID, or from the signature's DigestInfo for plain rsaEncryption. Signing: TElRSAPublicKeyCrypto.Sign.cs;
// encryption is not written (no built caller): it stays the base class's "Unsupported operation".
using System;

namespace SBPublicKeyCrypto
{
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElRSAPublicKeyCrypto : TElPublicKeyCrypto
	{
		private const int RsaAlgorithm = 29697;

		protected internal byte[] FOID;

		protected internal bool FUseAlgorithmPrefix = true;

		/// <summary>The RSA scheme (the engine's setting, TElPublicKeyCrypto.Schemes.cs); only PKCS#1 v1.5 is in the build.</summary>
		protected internal TSBRSAPublicKeyCryptoType FCryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;

		/// <summary>Whether the DigestInfo is expected in front of the hash (PKCS#1 v1.5; SBX509's signature check sets it).</summary>
		public bool UseAlgorithmPrefix
		{
			get { return FUseAlgorithmPrefix; }
			set { FUseAlgorithmPrefix = value; }
		}

		protected internal override void AdjustContextProps(SBCryptoProv.TElCPParameters Params)
		{
			base.AdjustContextProps(Params);
			if (FCryptoType != TSBRSAPublicKeyCryptoType.rsapktPKCS1)
				throw new EElPublicKeyCryptoError("Unsupported RSA scheme (only PKCS#1 v1.5 is in the build)");
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX, SBCryptoProvUtils.__Global.GetBufferFromBool(FUseAlgorithmPrefix), 0);
		}

		protected internal override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			if (!(FKeyMaterial is TElRSAKeyMaterial) || !FKeyMaterial.PublicKey)
				throw new EElPublicKeyCryptoError("Bad key material");

			SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
			try
			{
				AdjustContextProps(Params);
				FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoVerifyDetached, RsaAlgorithm, Params).VerifyInit(RsaAlgorithm,
					FKeyMaterial.FCryptoKey, Signature, Index, SigSize, Params, null, null);
			}
			finally
			{
				object paramsObj = Params;
				SBUtils.__Global.FreeAndNil(ref paramsObj);
			}
		}

		/// <summary>Detached verification writes no output, so the update passes no output buffer.</summary>
		protected internal override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			byte[] Out = null;
			int OutSize = 0;
			FContext.CryptoProvider.VerifyUpdate(FContext, Buffer, Index, Size, ref Out, 0, ref OutSize, null, null, null);
		}

		/// <summary>Provider results map as 0 success, 1 invalid signature, 2 key not found, anything else failure.</summary>
		protected internal override TSBPublicKeyVerificationResult VerifyFinal()
		{
			byte[] Out = null;
			int OutSize = 0;
			SBCryptoProv.TElCustomCryptoProvider cp = FContext.CryptoProvider;
			int VerifyResult = cp.VerifyFinal(FContext, ref Out, 0, ref OutSize, null, null, null);
			cp.ReleaseCryptoContext(ref FContext);
			switch (VerifyResult)
			{
				case 0: return TSBPublicKeyVerificationResult.pkvrSuccess;
				case 1: return TSBPublicKeyVerificationResult.pkvrInvalidSignature;
				case 2: return TSBPublicKeyVerificationResult.pkvrKeyNotFound;
				default: return TSBPublicKeyVerificationResult.pkvrFailure;
			}
		}

		protected internal override bool GetSupportsSigning()
		{
			return true;
		}

		/// <summary>Only RSA key material is accepted; a new key is ignored while an operation runs.</summary>
		protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
		{
			if (FBusy)
				return;
			if (!(Material is TElRSAKeyMaterial))
				throw new EElPublicKeyCryptoError("Bad key material");
			FKeyMaterial = Material;
		}

		public TElRSAPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: this(OID, null, CryptoProvider)
		{
		}

		public TElRSAPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: this(Alg, null, CryptoProvider)
		{
		}

		/// <summary>With no OID given, plain rsaEncryption is used (the hash then comes from the signature).</summary>
		public TElRSAPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: this(SBConstants.__Global.SB_OID_RSAENCRYPTION, CryptoProvider)
		{
		}

		public TElRSAPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(Manager, CryptoProvider)
		{
			if (!GetMetaClass().IsAlgorithmSupported(OID))
				throw new EElPublicKeyCryptoError(string.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.OIDToStr(OID)));
			FOID = OID;
			FHashAlg = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(SBConstants.__Global.GetSigAlgorithmByOID(OID));
		}

		public TElRSAPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: this(Alg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_RSAENCRYPTION ? (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION : SBConstants.__Global.GetOIDBySigAlgorithm(Alg), Manager, CryptoProvider)
		{
		}

		public TElRSAPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: this(SBConstants.__Global.SB_OID_RSAENCRYPTION, Manager, CryptoProvider)
		{
		}

		public override TElPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		/// <summary>The PKCS#1 v1.5 signature algorithms (MD2/MD5/SHA-1/SHA-2 with RSA) and plain rsaEncryption.</summary>
		protected internal static bool IsSupportedAlgorithm(TElPublicKeyCrypto.MetaClass metaClass, int Alg)
		{
			return Alg == 0 || Alg == 1 || Alg == 2 || Alg == 3 || Alg == 7 || Alg == 8 || Alg == 9 || Alg == 10;
		}

		protected internal static bool IsSupportedAlgorithm(TElPublicKeyCrypto.MetaClass metaClass, byte[] OID)
		{
			return SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAENCRYPTION) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD2_RSAENCRYPTION) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD5_RSAENCRYPTION) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA224_RSAENCRYPTION) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION);
		}

		new public class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			public static new readonly TElRSAPublicKeyCrypto.MetaClass Instance = new TElRSAPublicKeyCrypto.MetaClass();

			protected internal MetaClass() : base()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElRSAPublicKeyCrypto);
			}

			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				return TElRSAPublicKeyCrypto.IsSupportedAlgorithm(this, Alg);
			}

			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				return TElRSAPublicKeyCrypto.IsSupportedAlgorithm(this, OID);
			}

			protected internal override string GetName()
			{
				return "RSA";
			}

			protected internal override string GetDescription()
			{
				return "Implements RSA signature verification";
			}

			public override object Create(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRSAPublicKeyCrypto(OID, CryptoProvider);
			}

			public override object Create(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRSAPublicKeyCrypto(Alg, CryptoProvider);
			}

			public override object Create(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRSAPublicKeyCrypto(CryptoProvider);
			}

			public override object Create(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRSAPublicKeyCrypto(OID, Manager, CryptoProvider);
			}

			public override object Create(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRSAPublicKeyCrypto(Alg, Manager, CryptoProvider);
			}

			public override object Create(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRSAPublicKeyCrypto(Manager, CryptoProvider);
			}

			public override object Create()
			{
				return new TElRSAPublicKeyCrypto();
			}
		}
	}
}
