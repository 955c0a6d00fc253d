// Written from its callers (SBPublicKeyCrypto, SBCryptoProvDefault): the SBCryptoProvManager unit's __Global is absent from
// the first commit. The process-wide default manager; its default provider is the built-in one.
namespace SBCryptoProvManager
{
	public static class __Global
	{
		private static SBCryptoProv.TElCustomCryptoProviderManager FDefaultManager;
		private static readonly object FLock = new object();

		public static SBCryptoProv.TElCustomCryptoProviderManager DefaultCryptoProviderManager()
		{
			lock (FLock)
			{
				if (FDefaultManager == null)
				{
					var Manager = new SBCryptoProv.TElCustomCryptoProviderManager();
					Manager.Init();
					Manager.SetDefaultCryptoProviderType(SBCryptoProvBuiltIn.TElBuiltInCryptoProvider.MetaClass.Instance);
					FDefaultManager = Manager;
				}
				return FDefaultManager;
			}
		}
	}
}
