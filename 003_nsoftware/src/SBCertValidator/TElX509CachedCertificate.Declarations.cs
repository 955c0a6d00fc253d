// Minimal declaration (issue 21): the first-commit TElX509CachedCertificate.cs stays out (its validation result class and the
// validator unit are absent). Only what CertificateStorage's engine reads from a cache:// storage's certificates; such a
// storage cannot be opened here (GetCertificateCache raises), so no cached certificate is ever held.
namespace SBCertValidator
{
	public class TElX509CertificateValidationResult
	{
		public SBX509.TSBCertificateValidity Validity { get { return SBX509.TSBCertificateValidity.cvChainUnvalidated; } }
		public int Reason { get { return 0; } }
		public System.DateTime LastValidatedTime { get { return System.DateTime.MinValue; } }
	}

	public class TElX509CachedCertificate : SBX509.TElX509Certificate
	{
		public int ValidationResultCount { get { return 0; } }

		public TElX509CertificateValidationResult this[int Index] { get { throw new System.ArgumentOutOfRangeException("Index"); } }
	}
}
