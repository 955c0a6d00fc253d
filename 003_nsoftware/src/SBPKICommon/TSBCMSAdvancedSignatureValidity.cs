// Absent from the first commit, written from its callers (SBCMS' TElCMSSignature and TElCMSTimestamp): the
// advanced (CAdES) validity of a CMS signature.
namespace SBPKICommon
{
	public enum TSBCMSAdvancedSignatureValidity
	{
		casvUnknown,
		casvValid,
		casvSignatureCorrupted,
		casvSignerNotFound,
		casvIncompleteChain,
		casvBadCountersignature,
		casvBadTimestamp,
		casvCertificateExpired,
		casvCertificateRevoked,
		casvCertificateCorrupted,
		casvUntrustedCA,
		casvRevInfoNotFound,
		casvTimestampInfoNotFound,
		casvFailure,
		casvCertificateMalformed,
		casvChainValidationFailed
	}
}
