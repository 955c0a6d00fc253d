// Absent from the first commit, written from its callers (SBHTTPCertRetriever/SBLDAPCertRetriever's registration,
// SBCertRetriever21.cs' Unit): the unit's shared certificate retriever manager.
namespace SBCertRetriever
{
	public class __Global
	{
		public static TElCertificateRetrieverManager CertificateRetrieverManagerAddRef()
		{
			return TElCertificateRetrieverManager.Instance;
		}
	}
}
