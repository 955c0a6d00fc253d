/*
 * Response verification outcomes; only rvrSuccess, value zero, means the response verified.
 */
using Messaging;
using SBCustomCertStorage;
using SBX509;

namespace SBDCDef
{
	public enum TSBDCResponseVerificationResult
	{
		rvrSuccess = 0,
		rvrUnknown = 1,
		rvrUnsupported = 2,
		rvrUnsigned = 3,
		rvrBadSignature = 4,
		rvrExpired = 5,
		rvrDuplicate = 6
	}

}
