// Written from its callers (SBCMS' signature and timestamp code): a hash function on the default provider, and a
// copy of a running hash: a copy of the provider's hash context (keyed hashes and contexts that cannot copy raise the unsupported
// error).
namespace SBHashFunction
{
	public partial class TElHashFunction
	{
		public TElHashFunction(int Algorithm) : this(Algorithm, (SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		public TElHashFunction Clone()
		{
			if (FKey == null)
				try
				{
					SBCryptoProv.TElCustomCryptoContext Context = FContext.Clone(null);
					TElHashFunction Result = new TElHashFunction(FAlgorithm, FProvider);
					Result.FProvider.ReleaseCryptoContext(ref Result.FContext);
					Result.FContext = Context;
					return Result;
				}
				catch (SBCryptoProv.EElCryptoProviderError)
				{
				}
			throw new EElHashFunctionUnsupportedError(88082, "Copying a running hash is not supported (%s)", FAlgorithm.ToString());
		}
	}
}
