// Absent from the first commit, written from their callers (SBCertValidator's retriever events, Core.CertValidatorBinding,
// the first-commit HTTP/LDAP retrievers that derive from them): the abstract bases of CRL and certificate retrievers. The validator
// retrieves through them; the built HTTP retrievers override these members.
namespace SBCertRetriever
{
	public abstract class TElCustomCRLRetriever : SBBaseClasses.TSBComponentBase
	{
		protected TElCustomCRLRetriever() : base() { }

		// (br) The validator asks each retriever whether it serves a location; the base serves none.
		public virtual bool Supports(SBX509Ext.TSBGeneralName NameType, string Location) { return false; }

		public virtual SBCRL.TElAbstractCRL GetCRL(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, SBX509Ext.TSBGeneralName NameType, string Location)
		{
			throw new SBBaseClasses.ESecureBlackboxError("CRL retrieval is not supported");
		}
	}

	public abstract class TElCustomCertificateRetriever : SBBaseClasses.TSBComponentBase
	{
		protected TElCustomCertificateRetriever() : base() { }

		// (ci) The owner form the first-commit TElHTTPCertificateRetriever(AOwner) calls; the base keeps no owner.
		protected TElCustomCertificateRetriever(SBBaseClasses.TSBComponentBase AOwner) : base() { }

		// (br) As TElCustomCRLRetriever.Supports; retrieving belongs to the derived retrievers.
		public virtual bool SupportsLocation(SBX509Ext.TSBGeneralName NameType, string Location) { return false; }

		public virtual SBX509.TElX509Certificate RetrieveCertificate(SBX509.TElX509Certificate Certificate, SBX509Ext.TSBGeneralName NameType, string Location)
		{
			throw new SBBaseClasses.ESecureBlackboxError("Certificate retrieval is not supported");
		}
	}
}
