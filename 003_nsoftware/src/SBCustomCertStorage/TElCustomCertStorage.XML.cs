// Written from its callers (SBXMLSec.TElXMLKeyInfoX509Data sets it on the storage it creates): the provider manager a
// certificate storage is given, held for the storage's crypto operations.
namespace SBCustomCertStorage
{
	public partial class TElCustomCertStorage
	{
		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager { get; set; }
	}
}
