// Minimal declaration (issue 21): only the members Core.ProviderSettings (the global settings every CamelCase
// component engine reads and writes) names. The first-commit unit stays out of the build; this holds the setting.
namespace SBCRLStorage
{
	public class TElCRLManager
	{
		public readonly SBPKICache.TElCacheSwitch CRLCache = new SBPKICache.TElCacheSwitch();

		// (br) The certificate validator's calls: the registry of CRL retrievers (the HTTP/LDAP ones are declarations in this build,
		// so none registers) and the cache purge.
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
			return null;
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
