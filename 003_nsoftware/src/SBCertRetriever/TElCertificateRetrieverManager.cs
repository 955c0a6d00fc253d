// Absent from the first commit, written from its caller (the certificate validator): the registry of certificate
// retrievers a validator falls back to when none of its own supports a location. Retriever units register themselves here;
// the HTTP and LDAP retrievers register their factories.
namespace SBCertRetriever
{
	public class TElCertificateRetrieverManager
	{
		public static readonly TElCertificateRetrieverManager Instance = new TElCertificateRetrieverManager();

		readonly SBLists.ArrayList FRetrievers = new SBLists.ArrayList();

		public void RegisterRetriever(TElCustomCertificateRetriever Retriever)
		{
			lock (FRetrievers)
				if (FRetrievers.IndexOf(Retriever) < 0)
					FRetrievers.Add(Retriever);
		}

		public TElCustomCertificateRetriever FindCertificateRetrieverByLocation(SBX509Ext.TSBGeneralName NameType, string Location, SBBaseClasses.TSBComponentBase Validator)
		{
			lock (FRetrievers)
				for (int i = 0; i < FRetrievers.Count; i++)
					if ((FRetrievers[i] as TElCustomCertificateRetriever).SupportsLocation(NameType, Location))
						return FRetrievers[i] as TElCustomCertificateRetriever;
			// (ci) Then the registered factories (SBHTTPCertRetriever's, SBLDAPCertRetriever's): a new retriever bound to the validator.
			lock (FFactories)
				for (int i = 0; i < FFactories.Count; i++)
					if ((FFactories[i] as TElCustomCertificateRetrieverFactory).SupportsLocation(NameType, Location))
						return (FFactories[i] as TElCustomCertificateRetrieverFactory).GetClientInstance(Validator);
			return null;
		}

		// (ci) The retriever units' registration (RegisterHTTPCertificateRetrieverFactory): each factory once.
		readonly SBLists.ArrayList FFactories = new SBLists.ArrayList();

		public void RegisterCertificateRetrieverFactory(TElCustomCertificateRetrieverFactory Factory)
		{
			lock (FFactories)
				if (FFactories.IndexOf(Factory) < 0)
					FFactories.Add(Factory);
		}
	}
}
