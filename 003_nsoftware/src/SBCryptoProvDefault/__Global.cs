using SBUtils;
using SBConstants;
using SBCryptoProvManager;
using SBCryptoProv;
using SBCustomCertStorage;
using SBX509;
using SBASN1Tree;
using SBRandom;
using SBRSA;
using SBDSA;
using SBEdDSA;
using SBMD;
using SBASN1;
using SBTSPCommon;

using SBCryptoProvDefault;

namespace SBCryptoProvDefault
{
// Global routines

public static class __Global
{



// Returns the crypto provider according to the default crypto manager settings
public static SBCryptoProv.TElCustomCryptoProvider DefaultCryptoProvider()
{
	TElCustomCryptoProvider result;

	// The provider instance comes from the shared default manager, so a type set through
	// SetDefaultCryptoProviderType affects what this returns.
	result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider;

	return result;
}

// Sets the manager to use the specified type of the crypto provider when creating instances of the CryptoProvider
public static void SetDefaultCryptoProviderType(SBCryptoProv.TElCustomCryptoProvider.MetaClass Value)
{
	// This changes process-wide state on the shared manager; every later caller of
	// DefaultCryptoProviderManager sees the new type.
	SBCryptoProvManager.__Global.DefaultCryptoProviderManager().SetDefaultCryptoProviderType(Value);
}
}
}
