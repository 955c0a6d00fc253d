namespace SBCryptoProvPKCS11
{
	// Minimal declaration, for the storage engines (Core.UrlCertificateStorage, Core.Pkcs11KeyStorage): no PKCS#11
	// module is ever loaded here, so the provider has none, and setting a provider property (module path, session) raises.
	public partial class TElPKCS11CryptoProvider
	{
		public SBPKCS11Base.TElPKCS11Module Module { get { return null; } }

		public override void SetProviderProp(byte[] PropID, byte[] Value)
		{
			throw new SBPKCS11Base.EElPKCS11Error("PKCS#11 is not supported");
		}
	}
}
