// Absent from the first commit, written from its callers (the HTTP/LDAP CRL retrievers set a downloaded CRL's Source):
// the CRL source code. The built Source is the validator's int PKI source (TSBPKISources, a lower code is better); a CRL a
// retriever downloaded has the online code.
namespace SBCRL
{
	public static class TElCRLSource
	{
		public const int csManual = 5;
	}
}
