// Written from its caller (SBJWCrypto.TElJWCryptoBase.CalcHMACSHA): the HMAC key material created with a provider
// manager; the provider is Prov, else the one the manager (or the default manager) offers.
namespace SBHashFunction
{
	public partial class TElHMACKeyMaterial
	{
		public TElHMACKeyMaterial(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
			: this(Prov != null || Manager == null ? Prov : Manager.GetSuitableProvider3(29440, 0))
		{
		}
	}

}
