// Minimal declaration: TElKeyVaultCryptoProvider is absent from the build (its unit needs a platform or remote key service and units
// that are not built). Only the type the storage engines name: creating one raises "unsupported", so such a storage fails to open.
namespace SBCryptoProvKeyVault
{
	public class TElKeyVaultCryptoProvider : SBCryptoProv.TElCustomCryptoProvider
	{
		public TElKeyVaultCryptoProvider() : base()
		{
			throw new SBCryptoProv.EElCryptoProviderError("This crypto provider is not supported");
		}
	}
}
