// Absent from the first commit, written from the validator's calls: the source codes of certificates, CRLs and OCSP
// responses (their Source field). A lower code is the better source (ChooseBestPKISource keeps the lower one); the cache gives 4,
// the trust-list download 5, the signature's own data 1 (AddKnown* with 1/2).
namespace SBCertValidator
{
	public enum TSBPKISources
	{
		pksNone = 0,
		pksSignature = 1,
		pksDocument = 2,
		pksUser = 3,
		pksLocal = 4,
		pksOnline = 5
	}

	public static class TSBPKISource
	{
		public const short psNone = 0;
		public const short psSuppliedByServer = 1;
		public const short psSuppliedByClient = 3;
		public const short psAutomaticOCSPClient = 5;
	}

	public static class TSBRevocationSource
	{
		public const short rsOnline = 5;
	}
}
