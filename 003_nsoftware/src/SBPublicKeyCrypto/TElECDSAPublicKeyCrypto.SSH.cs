// Written from its caller (TElSSHServer.SSH2ValidateUserauthSignature): the constructor by signature algorithm
// with a provider manager, absent from the first commit; as the constructor by algorithm, with the manager passed on.
namespace SBPublicKeyCrypto
{
	public partial class TElECDSAPublicKeyCrypto
	{
		public TElECDSAPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: this(SBConstants.__Global.GetOIDBySigAlgorithm(Alg), Manager, CryptoProvider)
		{
		}
	}
}
