/*
 * Declares four callbacks, a start and a result pair for signatures and for timestamps; each start
 * callback gets a by-reference ValidateSignature flag, and each result callback gets validity
 * flags and a chain reason.
 */
using SBUtils;

namespace SBCAdES
{
	public delegate void TSBCAdESSignatureValidationResultEvent(object Sender, SBCMS.TElCMSSignature Signature, TSBCAdESSignatureType SignatureType, bool LastSigInList, bool SignatureValid, SBX509.TSBCertificateValidity ChainValidity, int ChainReason);

	/// <summary>
	/// ValidateSignature is passed by reference, so any value the handler assigns is visible to the
	/// invoker once the call returns.
	/// </summary>
	public delegate void TSBCAdESSignatureValidationStartEvent(object Sender, SBCMS.TElCMSSignature Signature, TSBCAdESSignatureType SignatureType, bool LastSigInList, ref bool ValidateSignature);

	public delegate void TSBCAdESTimestampValidationResultEvent(object Sender, SBCMS.TElCMSTimestamp Timestamp, bool LastTimestampInList, bool SignatureValid, SBX509.TSBCertificateValidity ChainValidity, int ChainReason);

	public delegate void TSBCAdESTimestampValidationStartEvent(object Sender, SBCMS.TElCMSTimestamp Timestamp, bool LastTimestampInList, ref bool ValidateSignature);
}
