// Minimal declaration (issue 21): the retriever Core.CertValidatorBinding configures before the validator uses it (its client, for
// the host's TLS settings). The first-commit TElLDAPCertificateRetriever rests on client units that are not built; no retriever is created.
namespace SBLDAPCertRetriever
{
	public class TElLDAPCertificateRetriever : SBCertRetriever.TElCustomCertificateRetriever
	{
		public SBSimpleSSL.TElCustomSimpleSSLClient LDAPSClient;
	}
}
