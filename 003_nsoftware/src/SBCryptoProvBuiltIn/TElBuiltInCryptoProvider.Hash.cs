// Written for the build: the built-in provider's hash dispatch (HashInit/HashUpdate/HashFinal), absent with the provider;
// the first-commit TElBuiltInCryptoContext binds every family and stays out, so a narrow hash context holds the first-commit
// TElBuiltInHashFunction (keyed for MAC algorithms) under the provider's hardware policy, as the first-commit context does.
using SBCryptoProv;

namespace SBCryptoProvBuiltIn
{
	public partial class TElBuiltInCryptoProvider
	{
		public override TElCustomCryptoContext HashInit(int Algorithm, TElCustomCryptoKey Key, TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (!IsHashAlgorithm(Algorithm))
				throw new EElBuiltInCryptoProviderError(SB_CPERROR_UNSUPPORTED_ALGORITHM, "Unsupported algorithm ({0})", Algorithm.ToString());
			return new TElBuiltInHashCryptoContext(this, new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(Algorithm, (Options as TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, Params, Key));
		}

		public override void HashUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			((TElBuiltInHashCryptoContext)Context).FHashFunction.Update(Buffer, StartIndex, Size);
		}

		public override byte[] HashFinal(TElCustomCryptoContext Context, TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			return ((TElBuiltInHashCryptoContext)Context).FHashFunction.Finish();
		}
	}

	internal class TElBuiltInHashCryptoContext : TElCustomCryptoContext
	{
		internal SBCryptoProvBuiltInHash.TElBuiltInHashFunction FHashFunction;

		public TElBuiltInHashCryptoContext(TElCustomCryptoProvider Provider, SBCryptoProvBuiltInHash.TElBuiltInHashFunction HashFunction)
		{
			FProvider = Provider;
			FHashFunction = HashFunction;
		}

		public override void Destroy()
		{
			object o = FHashFunction;
			SBUtils.__Global.FreeAndNil(ref o);
			FHashFunction = null;
			base.Destroy();
		}

		protected internal override int GetAlgorithm() { return FHashFunction.Algorithm; }
		protected internal override int GetAlgorithmClass() { return SBCryptoProv.__Global.SB_ALGCLASS_HASH; }
		// In bits, as the first-commit context reports it.
		protected internal override int GetDigestSize() { return SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(FHashFunction.Algorithm); }

		public override long EstimateOutputSize(long InSize) { return GetDigestSize() >> 3; }

		/// <summary>A copy that goes on from the current digest state (the first-commit context clones hash contexts so).</summary>
		public override TElCustomCryptoContext Clone(TElCPParameters AParams = null)
		{
			return new TElBuiltInHashCryptoContext(FProvider, FHashFunction.Clone());
		}
	}
}
