// Absent from the first commit, written from its callers (SBOCSPClient's response check, Core.CryptoHelpers'
// signature-validity mapping): the signature validity values the OCSP response check returns.
namespace SBPKICommon
{
	public enum TSBCMSSignatureValidity
	{
		csvValid,
		csvInvalid,
		csvSignerNotFound,
		csvGeneralFailure,
		// The first-commit SBCMS names the invalid-signature value so.
		csvSignatureCorrupted = csvInvalid
	}
}
