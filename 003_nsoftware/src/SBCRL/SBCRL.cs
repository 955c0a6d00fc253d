/*
 * Declares enums for CRL instruction codes, object-factory preference and complete versus delta
 * lists.
 */
namespace SBCRL
{
	using SBUtils;
	using SBASN1;
	using SBRDN;
	using SBX509Ext;
	using SBX509;

	public enum TElInstructionCode
	{
		icNone = 0,
		icCallIssuer = 1,
		icReject = 2
	}

	public enum TSBCRLObjectFactoryMode
	{
		cofmDefault = 0,
		cofmPreferRaw = 1,
		cofmPreferStandard = 2
	}

	public enum TSBCRLType
	{
		crtComplete = 0,
		crtDelta = 1
	}
}
