// Minimal declaration: only the members Core.ProviderSettings (the global settings every CamelCase
// component engine reads and writes) names. The first-commit unit stays out of the build; this holds the setting.
namespace SBCRLStorage
{
	public class TElCRLManager
	{
		public readonly SBPKICache.TElCacheSwitch CRLCache = new SBPKICache.TElCacheSwitch();

		// (br) The certificate validator's calls: the registry of CRL retrievers (the HTTP one comes through its
		// registered factory, the LDAP one likewise) and the cache purge.
		readonly SBLists.ArrayList FRetrievers = new SBLists.ArrayList();

		public void RegisterRetriever(SBCertRetriever.TElCustomCRLRetriever Retriever)
		{
			lock (FRetrievers)
				if (FRetrievers.IndexOf(Retriever) < 0)
					FRetrievers.Add(Retriever);
		}

		public SBCertRetriever.TElCustomCRLRetriever FindCRLRetriever(SBX509Ext.TSBGeneralName NameType, string Location, SBBaseClasses.TSBComponentBase Validator)
		{
			lock (FRetrievers)
				for (int i = 0; i < FRetrievers.Count; i++)
					if ((FRetrievers[i] as SBCertRetriever.TElCustomCRLRetriever).Supports(NameType, Location))
						return FRetrievers[i] as SBCertRetriever.TElCustomCRLRetriever;
			// (ci) Then the registered factories (SBHTTPCRL's, SBLDAPCRL's): a new retriever bound to the validator.
			lock (FFactories)
				for (int i = 0; i < FFactories.Count; i++)
					if ((FFactories[i] as TElCustomCRLRetrieverFactory).Supports(NameType, Location))
						return (FFactories[i] as TElCustomCRLRetrieverFactory).GetRetrieverInstance(Validator);
			return null;
		}

		// (ci) The retriever units' registration (RegisterHTTPCRLRetrieverFactory): each factory once.
		readonly SBLists.ArrayList FFactories = new SBLists.ArrayList();

		public void RegisterCRLRetrieverFactory(TElCustomCRLRetrieverFactory Factory)
		{
			lock (FFactories)
				if (FFactories.IndexOf(Factory) < 0)
					FFactories.Add(Factory);
		}

		public void PurgeExpiredCRLs()
		{
			CRLCache.PurgeExpired();
		}
	}

	public class __Global
	{
		static readonly TElCRLManager G_Manager = new TElCRLManager();

		public static TElCRLManager CRLManagerAddRef() { return G_Manager; }
	}
}
