// Written from its callers (SBPKCS5.TElPKCS5PBE, SBHashFunction's HKDF): TElHashFunction's provider-backed instance side, the HMAC
// key material and the unsupported-algorithm error are absent from the first commit (only the members called). A hash function
// runs on a provider hash context (HashInit/HashUpdate/HashFinal): the given provider, the key material's, or the default
// manager's suitable one. The HMAC key is a provider key of the MAC group (29440); the HMAC algorithm itself is chosen at HashInit.
namespace SBHashFunction
{
	public class EElHashFunctionUnsupportedError : EElHashFunctionError
	{
		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
	}

	public partial class TElHMACKeyMaterial : SBCustomCrypto.TElKeyMaterial
	{
		const int SB_ALGORITHM_MAC_GROUP = 29440;

		public TElHMACKeyMaterial(SBCryptoProv.TElCustomCryptoProvider Prov = null) : base()
		{
			if (Prov == null)
				Prov = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider3(SB_ALGORITHM_MAC_GROUP, 0);
			FCryptoKey = Prov.CreateKey(SB_ALGORITHM_MAC_GROUP, 0, null);
			FProvider = Prov;
		}

		/// <summary>The MAC nonce (held for the key object; HMAC itself takes none).</summary>
		public byte[] Nonce;

		public byte[] Key
		{
			get { return FCryptoKey.Value; }
			set { FCryptoKey.Value = SBBufferUtils.__Global.CloneArray(value); }
		}

		public override void Destroy()
		{
			if (SBUtils.__Global.IsAlive(FCryptoKey) && SBUtils.__Global.IsAlive(FCryptoKey.CryptoProvider))
				FCryptoKey.CryptoProvider.ReleaseKey(ref FCryptoKey);
			FProvider = null;
			base.Destroy();
		}
	}

	public partial class TElHashFunction : SBBaseClasses.TSBDisposableBase
	{
		internal int FAlgorithm;
		internal SBCryptoProv.TElCustomCryptoProvider FProvider;
		internal SBCryptoProv.TElCustomCryptoKey FKey;
		internal SBCryptoProv.TElCustomCryptoContext FContext;

		static SBCryptoProv.TElCustomCryptoProvider SuitableProvider(int Algorithm, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			if (CryptoProvider != null)
				return CryptoProvider;
			return SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider3(Algorithm, 0);
		}

		public TElHashFunction(int Algorithm, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			FAlgorithm = Algorithm;
			FProvider = SuitableProvider(Algorithm, CryptoProvider);
			Reset();
		}

		/// <summary>A MAC over Key; CryptoProvider (optional) is used instead of the key's provider.</summary>
		public TElHashFunction(int Algorithm, TElHMACKeyMaterial Key, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			FAlgorithm = Algorithm;
			FKey = Key.FCryptoKey;
			FProvider = CryptoProvider != null ? CryptoProvider : Key.FProvider != null ? Key.FProvider : SuitableProvider(Algorithm, null);
			Reset();
		}

		/// <summary>Whether the default provider manager has a provider for the algorithm (SBPKCS10's external hashing).</summary>
		public static bool IsAlgorithmSupported(int Algorithm)
		{
			return SBCryptoProvManager.__Global.DefaultCryptoProviderManager().IsAlgorithmSupported(Algorithm, 0);
		}

		public override void Destroy()
		{
			if (FContext != null)
				FProvider.ReleaseCryptoContext(ref FContext);
			base.Destroy();
		}

		/// <summary>Starts a fresh digest (the provider's "unsupported" error is raised as EElHashFunctionUnsupportedError).</summary>
		public void Reset()
		{
			if (FContext != null)
				FProvider.ReleaseCryptoContext(ref FContext);
			try
			{
				FContext = FProvider.HashInit(FAlgorithm, FKey, null, null, null);
			}
			catch (SBCryptoProv.EElCryptoProviderError E)
			{
				throw new EElHashFunctionUnsupportedError(E.FErrorCode, "Unsupported algorithm (%d)", FAlgorithm);
			}
		}

		public void Update(byte[] Buffer, int StartIndex, int Count)
		{
			FProvider.HashUpdate(FContext, Buffer, StartIndex, Count, null, null, null);
		}

		/// <summary>The digest of everything updated since the last Reset.</summary>
		public byte[] Finish()
		{
			byte[] Digest = FProvider.HashFinal(FContext, null, null, null);
			ApplyOutputEncoding(ref Digest);
			return Digest;
		}

		/// <summary>The output encoding (TElHashFunction.Core.cs, where OutputEncoding is).</summary>
		partial void ApplyOutputEncoding(ref byte[] Digest);

		public static int GetDigestSizeBits(int Algorithm, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			TElHashFunction Hash = new TElHashFunction(Algorithm, CryptoProvider);
			try
			{
				return Hash.FContext.DigestSize;
			}
			finally
			{
				object HashObj = Hash;
				SBUtils.__Global.FreeAndNil(ref HashObj);
			}
		}
	}
}
