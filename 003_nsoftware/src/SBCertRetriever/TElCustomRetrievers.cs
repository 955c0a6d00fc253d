// Absent from the first commit (issue 21), written from their callers (SBCertValidator's retriever events, Core.CertValidatorBinding,
// the first-commit HTTP/LDAP retrievers that derive from them): the abstract bases of CRL and certificate retrievers. No built
// caller retrieves through them (the retrievers are declarations), so they declare no members.
namespace SBCertRetriever
{
	public abstract class TElCustomCRLRetriever : SBBaseClasses.TSBComponentBase
	{
		protected TElCustomCRLRetriever() : base() { }
	}

	public abstract class TElCustomCertificateRetriever : SBBaseClasses.TSBComponentBase
	{
		protected TElCustomCertificateRetriever() : base() { }
	}
}
