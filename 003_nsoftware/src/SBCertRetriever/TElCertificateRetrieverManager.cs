// Absent from the first commit (issue 21), written from its caller (the certificate validator): the registry of certificate
// retrievers a validator falls back to when none of its own supports a location. Retriever units register themselves here;
// the HTTP/LDAP retrievers are declarations in this build, so none registers.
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
			return null;
		}
	}
}
