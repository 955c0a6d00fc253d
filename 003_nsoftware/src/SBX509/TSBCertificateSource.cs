// Absent from the first commit, written from its callers (the HTTP/LDAP certificate retrievers set a downloaded
// certificate's Source): the certificate source code. The built Source is the validator's int PKI source (TSBPKISources, a lower
// code is better); a certificate a retriever downloaded has the online code.
namespace SBX509
{
	public static class TSBCertificateSource
	{
		public const int cstRetrieved = 5;
	}
}
