// Written from its callers (SBMessages' verifier: digests named by the signer's digest algorithm OID): the OID form
// of TElHashFunction's constructor with parameters and a provider manager.
namespace SBHashFunction
{
	public partial class TElHashFunction
	{
		public TElHashFunction(byte[] OID, SBCryptoProv.TElCPParameters Parameters, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
			: this(SBConstants.__Global.GetHashAlgorithmByOID(OID), Parameters, Manager, Prov)
		{
		}
	}
}
