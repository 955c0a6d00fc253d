// Minimal declaration: TElKMIPCryptoProvider is absent from the build (its unit needs a platform or remote key service and units
// that are not built). Only the type the storage engines name: creating one raises "unsupported", so such a storage fails to open.
namespace SBCryptoProvKMIP
{
	public class TElKMIPCryptoProvider : SBCryptoProv.TElCustomCryptoProvider
	{
		public TElKMIPCryptoProvider() : base()
		{
			throw new SBCryptoProv.EElCryptoProviderError("This crypto provider is not supported");
		}
	}
}
