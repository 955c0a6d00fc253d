namespace SBCryptoProvPKCS11
{
	// Minimal declaration: the provider type and its operation PIN, which CertificateManager's engine names. No
	// PKCS#11 module is loaded here (the rest of the unit stays out), so no key is ever held by this provider.
	public partial class TElPKCS11CryptoProvider : SBCryptoProv.TElCustomCryptoProvider
	{
		protected internal override SBCryptoProv.TElCustomCryptoProviderOptions CreateOptions()
		{
			return new TElPKCS11CryptoProviderOptions();
		}
	}

	public class TElPKCS11CryptoProviderOptions : SBCryptoProv.TElCustomCryptoProviderOptions
	{
		public string OperationPIN;
		public bool EnforceProtectedPath, UseForPublicKeyOperations, UseForSymmetricKeyOperations, UseForHashingOperations, UseForNonPrivateOperations,
			ForceUseForIndirectHashingOperations, DelayedPublicKeyImport, ThreadSafe, IgnoreReportedSupportedAlgorithms, NormalizeSourceLength,
			AutoDetectStructAlignment, CreatePublicKeyObjects, SmartKeyImport, StoreKeys;
	}
}
