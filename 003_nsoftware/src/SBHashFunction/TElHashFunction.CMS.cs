// Written from its callers (issue 21; SBCMS' signature and timestamp code): a hash function on the default provider, and a
// copy of a running hash. The provider contexts here cannot copy a hash state, so Clone raises the unsupported error.
namespace SBHashFunction
{
	public partial class TElHashFunction
	{
		public TElHashFunction(int Algorithm) : this(Algorithm, (SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		public TElHashFunction Clone()
		{
			throw new EElHashFunctionUnsupportedError(88082, "Copying a running hash is not supported (%s)", FAlgorithm.ToString());
		}
	}
}
