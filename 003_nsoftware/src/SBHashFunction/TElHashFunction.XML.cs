// Written from its callers (the SBXML units' digests): TElHashFunction's constructor with algorithm parameters and a
// provider manager. The provider is Prov, else the one the manager (or the default manager) offers; the built-in hashes
// take no parameters, so parameters given (GOST R 34.11 parameter sets) raise "unsupported".
namespace SBHashFunction
{
	public partial class TElHashFunction
	{
		public TElHashFunction(int Algorithm, SBCryptoProv.TElCPParameters Parameters, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
		{
			if (Parameters != null)
				throw new EElHashFunctionUnsupportedError(0, "Hash algorithm parameters are not supported{0}", "");
			FAlgorithm = Algorithm;
			FProvider = Prov != null ? Prov : (Manager != null ? Manager.GetSuitableProvider3(Algorithm, 0) : SuitableProvider(Algorithm, null));
			Reset();
		}
	}
}
