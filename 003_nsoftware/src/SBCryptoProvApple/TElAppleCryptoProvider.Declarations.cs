// Minimal declaration: TElAppleCryptoProvider is absent from the build (its unit needs a platform or remote key service and units
// that are not built). Only the type the storage engines name: creating one raises "unsupported", so such a storage fails to open.
namespace SBCryptoProvApple
{
	public class TElAppleCryptoProvider : SBCryptoProv.TElCustomCryptoProvider
	{
		public TElAppleCryptoProvider() : base()
		{
			throw new SBCryptoProv.EElCryptoProviderError("This crypto provider is not supported");
		}
	}
}
