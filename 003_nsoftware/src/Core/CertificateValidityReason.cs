/*
 * Validity reason bit flags, one distinct bit each, so several combine in one int; for example,
 * Expired | Revoked gives 2 | 16 = 18.
 */
namespace Core
{
    [ClassName("CertificateValidityReason")]
	public class CertificateValidityReason  /* enum */
	{
		public const int
			NotYetValid = 1 << 0,
			Expired = 1 << 1,
			SignatureInvalid = 1 << 2,
			IssuerUnknown = 1 << 3,
			Revoked = 1 << 4,
			Untrusted = 1 << 5,
			PolicyViolation = 1 << 6,
			KeyUsageViolation = 1 << 7,
			NameConstraintsViolation = 1 << 8,
			PathLengthExceeded = 1 << 9,
			WeakAlgorithm = 1 << 10,
			Malformed = 1 << 11,
			CriticalExtension = 1 << 12,
			Unsupported = 1 << 13,
			RevocationCheckFailed = 1 << 14,
			Other = 1 << 15;
	}
}
