/*
 * Declares an internal subclass of TElJWSignature that adds no members of its own.
 */
using SBUtils;
using SBConstants;
using SBTypes;
using SBJWCrypto;
using SBJAdESCore;
using SBJSON;

namespace SBJAdES
{
	class TElJWSignatureEx : TElJWSignature
	{
	}
}
